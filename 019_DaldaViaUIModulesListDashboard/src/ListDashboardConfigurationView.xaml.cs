/*
 * Code-behind for the configuration editor: the constructor builds the XAML tree, and OnSave only
 * delegates to the base control's save.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.ListDashboard
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ListDashboardConfigurationView : ConfigurationControl
    {
        public ListDashboardConfigurationView()
        {
            InitializeComponent();
        }

        public override void OnSave()
        {
            base.OnSave();
        }
    }
}
