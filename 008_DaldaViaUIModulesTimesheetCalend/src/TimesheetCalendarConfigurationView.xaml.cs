/*
 * Configuration editor view that MEF creates anew for each request. Its data context is the
 * Configuration object, assigned before the XAML content is built.
 */
using System.ComponentModel.Composition;

using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TimesheetCalendarConfigurationView : Windows.Controls.ConfigurationControl
    {
        public TimesheetCalendarConfigurationView()
        {
            DataContextConnectionChanged += (o, e) => UpdateViewModelDataContextConnection();
            ConfigurationChanged += (o, e) => UpdateViewModelDataContextConnection();

            DataContext = Configuration;

            InitializeComponent();
        }

        private void UpdateViewModelDataContextConnection()
        {
        }
    }
}
