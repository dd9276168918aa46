/*
 * Shows the named-form configuration and fills its lists of available form names and model entity
 * names from the connected model. A new data context connection always reloads both lists, while a
 * configuration change loads them only if both are still empty. Nothing loads until the
 * configuration is a NamedFormConfiguration and a connection exists.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Interaction logic for NamedFormConfigurationView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy( CreationPolicy.NonShared)]
    public partial class NamedFormConfigurationView : ConfigurationControl
    {
        public NamedFormConfigurationView()
        {
            InitializeComponent();

            DataContext = Configuration;
            // The connection's model is the source of the names, so a new connection must replace
            // any lists loaded from an earlier model.
            DataContextConnectionChanged += (o, e) => LoadNames(true); ;
            ConfigurationChanged += (o, e) => LoadNames(false);
        }

        private void LoadNames(bool forceReload)
        {
            var configuration = Configuration as NamedFormConfiguration;
            if (configuration != null && DataContextConnection != null)
            {
                // Reloading only when both lists are empty avoids rebuilding them on every
                // configuration change.
                if (((configuration.FormNames.Count == 0) && (configuration.ModelEntityNames.Count == 0)) || forceReload)
                {
                    configuration.LoadAvailableFormNames(DataContextConnection.DataContext.Model);
                    configuration.LoadAvailableModelEntityNames(DataContextConnection.DataContext.Model);
                }
            }
        }
    }
}
