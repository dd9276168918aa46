/*
 * Gets the TimesheetCalendarViewModel from the composition catalog and exposes it as Model. It
 * makes the control its own DataContext and registers the model as a resource before
 * InitializeComponent, so the XAML can resolve it by that key.
 */
using Telerik.Windows.Controls;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Modules.TimesheetCalendar.Configuration;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    public partial class TimesheetTemplates
    {
        public TimesheetTemplates()
        {
            Model = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>();

            DataContext = this;

            Resources.Add("TimesheetCalendarViewModel", Model);

            // Required to initialize variables
            InitializeComponent();
        }

        public TimesheetCalendarViewModel Model { get; private set; }
    }
}
