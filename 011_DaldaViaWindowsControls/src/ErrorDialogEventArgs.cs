using System;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Event data of <see cref="ErrorDialog.Error"/>: a handler that sets Handled keeps the dialog from showing.
    /// </summary>
    public class ErrorDialogEventArgs : EventArgs
    {
        public ErrorDialogEventArgs(string title, string message, Exception exception, bool isMessage = false)
        {
            this.Title = title;
            this.Message = message;
            this.Exception = exception;
            this.IsMessage = isMessage;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>
        /// True for a plain message, false for an error.
        /// </summary>
        public bool IsMessage { get; private set; }

        public bool Handled { get; set; }
    }
}
