/*
 * Code-behind for the export wizard page where the export template and destination file are
 * chosen.
 */
using System.Windows.Controls;

namespace DaldaVia.UI.Export
{
    /// <summary>
    /// Interaction logic for ExportWizardChooseTemplate.xaml
    /// </summary>
    public partial class ExportWizardChooseTemplate : UserControl
    {
        public ExportWizardChooseTemplate()
        {
            InitializeComponent();
        }
    }
}
