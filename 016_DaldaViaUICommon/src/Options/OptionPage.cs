using System.Windows.Controls;

namespace DaldaVia.UI.Common.Options
{
    /// <summary>
    /// A page of the options dialog (exported as OptionPage); the dialog lists the pages by Title
    /// and saves each through its model.
    /// </summary>
    public class OptionPage : UserControl
    {
        public string Title { get; set; }

        public OptionPageModel Model { get; set; }

        /// <summary>
        /// True when the saved values take effect only after a restart.
        /// </summary>
        public bool Save()
        {
            return this.Model.Save();
        }
    }
}
