using DaldaVia.UI.Modules.Administration.Properties;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Warns that deleting a model element (an entity, property or relation) also deletes its
    /// stored data. Returns true when the user commits the deletion.
    /// </summary>
    public static class ModelDeleteElementDialog
    {
        public static bool Show()
        {
            bool confirmed = false;
            RadWindow.Confirm(new DialogParameters
            {
                Header = Resources.ModelDeleteElementDialog_WindowTitle,
                Content = Resources.ModelDeleteElementDialog_Title + "\n\n" + Resources.ModelDeleteElementDialog_Description + "\n\n" + Resources.ModelDeleteElementDialog_Message,
                OkButtonContent = Resources.ModelDeleteElementDialog_CommitContent,
                Closed = (s, e) => { confirmed = e.DialogResult == true; }
            });
            return confirmed;
        }
    }
}
