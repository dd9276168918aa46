/*
 * Carries a list's selected entity and a Handled flag, which starts false.
 */
using System;
using DaldaVia.Data;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
  public class ListItemSelectedEventArgs : EventArgs
  {
    public ListItemSelectedEventArgs()
    {
      Handled = false;
    }
    public bool Handled { get; set; }
    public EntityObject SelectedItem { get; set; }
  }
}
