/*
 * Event data carrying a single dialog result, fixed at construction.
 */
using System;

namespace DaldaVia.Windows.Controls.Wizard
{
  public sealed class FinishedEventArgs : EventArgs 
  {
    public FinishedEventArgs(bool dialogResult)
    {
      DialogResult = dialogResult;
    }

    public bool DialogResult { get; private set; }
  }
}
