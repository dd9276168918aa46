/*
 * Carries one error message through an event; the message is set at construction and cannot be
 * changed afterwards.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    using System;

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(string error)
        {
            this.Error = error;
        }

        public string Error { get; private set; }
    }
}
