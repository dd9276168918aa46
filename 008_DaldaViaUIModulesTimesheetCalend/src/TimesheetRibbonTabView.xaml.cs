/*
 * Ribbon tab view that MEF creates once and shares; it receives the shared ribbon view model and
 * exposes it both as DataContext and as the "Model" resource.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class TimesheetRibbonTabView
    {
        private TimesheetRibbonTabViewModel model;
        [ImportingConstructor]
        public TimesheetRibbonTabView(TimesheetRibbonTabViewModel model)
        {
            // Added before InitializeComponent so that StaticResource references to Model in the
            // markup resolve while it loads.
            Resources.Add("Model", model);
            FocusManager.SetIsFocusScope(this, true);
            InitializeComponent();
            DataContext = model;
            this.model = model;
        }

        private void CreateTimesheetByTemplate(object sender, RoutedEventArgs e)
        {
            DaldaViaCommands.AddTimesheet.Execute(null, null);
        }
    }
}
