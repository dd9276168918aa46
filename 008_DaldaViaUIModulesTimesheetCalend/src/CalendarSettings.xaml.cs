using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// The calendar's task area: connection, user, date, working hours and formatting profiles.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class CalendarSettings : UserControl
    {
        [ImportingConstructor]
        public CalendarSettings(CalendarSettingsViewModel viewModel)
        {
            this.ViewModel = viewModel;
            this.DataContext = viewModel;
            this.InitializeComponent();
            this.Loaded += this.CalendarSettings_Loaded;
        }

        public CalendarSettingsViewModel ViewModel { get; private set; }

        /// <summary>
        /// The first showing selects the connection, after the module has set the default connection name.
        /// </summary>
        private void CalendarSettings_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= this.CalendarSettings_Loaded;
            this.ViewModel.Initialize();
        }
    }
}
