/*
 * Lets the import dialog's configuration load its available import definitions. The loader runs
 * when the data context or its connection changes, and acts only once Configuration is an
 * ImportDialogConfiguration and DataContextConnection is set. MEF creates a new view for each
 * import.
 */
namespace DaldaVia.UI.Import
{
    using System.ComponentModel.Composition;
    using DaldaVia.Data.Localization;
    using DaldaVia.UI.Common;
    using DaldaVia.Windows.Controls;
    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using System.Windows;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ImportDialogConfigurationView : ConfigurationControl
    {
        public ImportDialogConfigurationView()
        {
            this.InitializeComponent();

            // Both events use the same loader because loading needs both inputs and either one may
            // arrive last.
            this.DataContextConnectionChanged += (o, e) => this.LoadImportDefinitions();
            this.DataContextChanged += (o, e) => this.LoadImportDefinitions();
        }

        private void LoadImportDefinitions()
        {
            var configuration = this.Configuration as ImportDialogConfiguration;
            if (configuration != null && this.DataContextConnection != null)
            {
                configuration.LoadAvailableImportDefinitions(this.DataContextConnection);
            }
        }
    }
}
