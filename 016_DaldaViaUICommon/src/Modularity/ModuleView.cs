using System.Windows.Controls;

namespace DaldaVia.UI.Common.Modularity
{
    public class ModuleView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleView"/> class.
        /// </summary>
        public ModuleView()
        {
        }
    }
}
