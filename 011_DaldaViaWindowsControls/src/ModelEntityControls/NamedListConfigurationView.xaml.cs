/*
 * Code-behind for the NamedListConfiguration editor. It binds the view to its Configuration and
 * fills that configuration's list and entity name collections from the connected model. A new data
 * connection always reloads both collections. A configuration change reloads them only while both
 * are empty, so names loaded earlier are kept.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DaldaVia.Data;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.Docking;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Interaction logic for NamedListConfigurationView.xaml
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NamedListConfigurationView : ConfigurationControl
    {

        public NamedListConfigurationView()
        {
            InitializeComponent();
            // Binds the XAML to the Configuration value present at construction.
            this.DataContext = this.Configuration;

            this.DataContextConnectionChanged += (o, e) =>
            {
                this.LoadNames(true);
            };

            this.ConfigurationChanged += (o, e) =>
            {
                this.LoadNames(false);
            };
        }

        /// <summary>
        /// Does nothing when the configuration is not a NamedListConfiguration or there is no
        /// connection. Example: with three list names, no entity names and forceReload false,
        /// nothing reloads, because both collections must be empty.
        /// </summary>
        private void LoadNames(bool forceReload)
        {
            NamedListConfiguration listConfiguration = this.Configuration as NamedListConfiguration;
            if (listConfiguration != null
                && this.DataContextConnection != null
                && ((listConfiguration.ListNames.Count == 0 && listConfiguration.ModelEntityNames.Count == 0) || forceReload))
            {
                listConfiguration.LoadAvailableListNames(this.DataContextConnection.DataContext.Model);
                listConfiguration.LoadAvailableModelEntityNames(this.DataContextConnection.DataContext.Model);
            }
        }
    }
}
