/*
 * Hosts the timesheet ribbon tab as one shared composition part, exposing its shared view model
 * both as the "Model" resource and as the DataContext, with a click handler that forwards to the
 * add-timesheet command.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using DaldaVia.UI.Common.Commands;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class TimesheetRibbonTabView : RadRibbonTab
    {
        private TimesheetRibbonTabViewModel model;

        [ImportingConstructor()]
        public TimesheetRibbonTabView(TimesheetRibbonTabViewModel model)
        {
            // Registered before InitializeComponent so markup that refers to the "Model" resource
            // can find it while loading.
            Resources.Add("Model", model);
            FocusManager.SetIsFocusScope(this, true);

            this.InitializeComponent();

            this.DataContext = model;
            this.model = model;
        }

        private void CreateTimesheetByTemplate(object sender, RoutedEventArgs e)
        {
            DaldaViaCommands.AddTimesheet.Execute(null, null);
        }
    }
}
