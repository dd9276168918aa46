using DaldaVia.Windows.Controls.ModelEntityControls;
using Telerik.Windows.Controls.GridView;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Keys of the entity editor's grids: Enter edits (opens the row details), Delete deletes and
    /// Insert adds an element, as in the named lists.
    /// </summary>
    public class ModelEntityEditorKeyboardCommandProvider : NamedListKeyboardCommands
    {
        public ModelEntityEditorKeyboardCommandProvider(GridViewDataControl grid)
            : base(grid)
        {
        }
    }
}
