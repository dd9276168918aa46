/*
 * Code-behind of the calendar view. It merges the calendar resource dictionary into the
 * application once, takes the shared TimesheetCalendarViewModel from the composition catalog, and
 * builds the command bindings that RegisterCommandBindings and UnregisterCommandBindings add to
 * and remove from the main window. Zoom sets the minimum height of the scroll viewer's content
 * within fixed bounds and stores it in the application settings, from which the Loaded handler
 * restores it. Day navigation and new timesheets go through the view model. The signal cleanup
 * wizard is shown modally; on a true result the cleanup runs and the month's timesheets are
 * reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Modules.TimesheetCalendar.SignalCleanup;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Wizard;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// The calendar module's main view: the calendar with the template timesheets and the signal details beside
    /// it. It binds the calendar commands (new timesheet, day and week navigation) while the module is loaded.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class TimesheetCalendar : UserControl
    {
        /// <summary>
        /// Each zoom step multiplies or divides the height by 1.25, and heights stay within 400 to
        /// 8000.
        /// </summary>
        private const double ZoomFactor = 1.25;
        private const double MinimumZoomHeight = 400;
        private const double MaximumZoomHeight = 8000;

        /// <summary>
        /// This is also the key by which the constructor checks whether the dictionary is already
        /// merged.
        /// </summary>
        private static readonly Uri CalendarResources = new Uri("/DaldaVia.UI.Modules.TimesheetCalendar;component/src/Themes/CalendarResources.xaml", UriKind.Relative);

        private readonly TimesheetCalendarViewModel viewModel;
        /// <summary>
        /// The bindings are built once, so that Unregister passes the same binding objects that
        /// Register added.
        /// </summary>
        private readonly List<CommandBinding> commandBindings;

        public TimesheetCalendar()
        {
            // The calendar's code reads its brushes and palette from the application's resources.
            if (!Application.Current.Resources.MergedDictionaries.Any(d => d.Source == CalendarResources))
            {
                // The check compares Source, so a later instance of this view does not merge the
                // dictionary a second time.
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = CalendarResources });
            }

            this.viewModel = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>();
            this.DataContext = this.viewModel;
            this.InitializeComponent();

            this.commandBindings = new List<CommandBinding>
            {
                new CommandBinding(DaldaViaCommands.AddTimesheet, (s, e) => this.AddTimesheet(), this.CanNavigate),
                new CommandBinding(DaldaViaCommands.GoToPreviousDay, (s, e) => this.GoToDay(-1), this.CanNavigate),
                new CommandBinding(DaldaViaCommands.GoToNextDay, (s, e) => this.GoToDay(1), this.CanNavigate),
                new CommandBinding(DaldaViaCommands.GoToPreviousWeek, (s, e) => this.GoToDay(-7), this.CanNavigate),
                new CommandBinding(DaldaViaCommands.GoToNextWeek, (s, e) => this.GoToDay(7), this.CanNavigate),
                new CommandBinding(DaldaViaCommands.ShowSignalCleanupDialog, (s, e) => this.ShowSignalCleanupDialog(), this.CanNavigate),
            };

            // On load the stored height is applied; SetZoomHeight raises it to at least 400
            // without changing the stored setting.
            this.Loaded += (s, e) => this.SetZoomHeight(this.viewModel.ApplicationSettings.CalendarMinHeight);
        }

        /// <summary>
        /// Binds the calendar commands on the main window, where the ribbon and the keyboard send them.
        /// </summary>
        public void RegisterCommandBindings()
        {
            this.commandBindings.ForEach(b => Application.Current.MainWindow.AddCommandBinding(b));
        }

        public void UnregisterCommandBindings()
        {
            // This removes from Application.Current.MainWindow, so it must still be the window
            // that RegisterCommandBindings added to.
            this.commandBindings.ForEach(b => Application.Current.MainWindow.RemoveCommandBinding(b));
        }

        /// <summary>
        /// Makes the day grid higher; returns the height added.
        /// </summary>
        public double IncreaseZoom(bool keepCenter)
        {
            return this.Zoom(ZoomFactor, keepCenter);
        }

        /// <summary>
        /// Makes the day grid lower; returns the height taken away.
        /// </summary>
        public double DecreaseZoom(bool keepCenter)
        {
            // The result is negated so the height taken away comes back as a positive number; for
            // example, 1000 becomes 800 and 200 is returned.
            return -this.Zoom(1 / ZoomFactor, keepCenter);
        }

        private double Zoom(double factor, bool keepCenter)
        {
            var settings = this.viewModel.ApplicationSettings;
            // The old height is taken as at least 400, so a stored setting below the minimum zooms
            // from 400.
            var oldHeight = Math.Max(settings.CalendarMinHeight, MinimumZoomHeight);
            // For example, old 6800 times 1.25 is 8500, clamped to 8000, so only 1200 is added; at
            // either bound the change is 0.
            var newHeight = Math.Min(Math.Max(oldHeight * factor, MinimumZoomHeight), MaximumZoomHeight);
            settings.CalendarMinHeight = newHeight;
            this.SetZoomHeight(newHeight);
            if (keepCenter)
            {
                // Shifts the view by half the height change; when zooming out the change is
                // negative, so the view moves up.
                this.Calendar.CalendarScrollViewer.ScrollToVerticalOffset(this.Calendar.CalendarScrollViewer.VerticalOffset + (newHeight - oldHeight) / 2);
            }

            return newHeight - oldHeight;
        }

        /// <summary>
        /// Only the minimum is applied here; the 8000 maximum is enforced in Zoom alone.
        /// </summary>
        private void SetZoomHeight(double height)
        {
            ((FrameworkElement)this.Calendar.CalendarScrollViewer.Content).MinHeight = Math.Max(height, MinimumZoomHeight);
        }

        private void CanNavigate(object sender, CanExecuteRoutedEventArgs e)
        {
            // All six commands share this check, because GoToDay and the cleanup dialog read
            // SelectedMonth.
            e.CanExecute = this.viewModel.SelectedMonth != null;
        }

        private void GoToDay(int days)
        {
            // Passes the month currently shown together with the target day; for example, -7 from
            // a Monday selects the Monday before, and SelectDay decides what a day outside that
            // month does.
            this.viewModel.SelectDay(this.viewModel.SelectedMonth.BeginTime, this.viewModel.SelectedDay.AddDays(days));
        }

        /// <summary>
        /// The signal cleanup wizard (device, range, confirmation); finishing it removes the signals.
        /// </summary>
        private void ShowSignalCleanupDialog()
        {
            var definition = new WizardDefinition { WindowTitle = Properties.Resources.SignalCleanup_Title };
            // The pages are added in order; Validate in SignalCleanupViewModel keys its checks on
            // the RangeSelection and Confirmation page types.
            definition.Pages.Add(new WizardPageDefinition { PageControlType = typeof(DeviceSelection), PageTitle = Properties.Resources.SignalCleanup_DeviceSelectionTitle, PageDescription = Properties.Resources.SignalCleanup_DeviceSelectionDescription });
            definition.Pages.Add(new WizardPageDefinition { PageControlType = typeof(RangeSelection), PageTitle = Properties.Resources.SignalCleanup_RangeSelectionTitle, PageDescription = Properties.Resources.SignalCleanup_RangeSelectionDescription });
            definition.Pages.Add(new WizardPageDefinition { PageControlType = typeof(Confirmation), PageTitle = Properties.Resources.SignalCleanup_ConfirmationTitle, PageDescription = Properties.Resources.SignalCleanup_ConfirmationDescription });
            var wizard = new WizardViewModel<SignalCleanupViewModel>(definition, true);
            var wizardWindow = CompositionCatalog.Current.GetExportedValue<WizardViewWindow>();
            wizardWindow.ViewModel = wizard;
            var window = new ModalWindow { Width = 600, Height = 450, Content = wizardWindow, Title = definition.WindowTitle };
            // This blocks until the wizard closes, and signals are only removed after a true
            // dialog result.
            window.ShowDialog();
            if (window.DialogResult == true)
            {
                try
                {
                    // This runs on the UI thread after the window has closed, so the synchronous
                    // removal calls hold the view until they return.
                    wizard.UnderlyingViewModel.Cleanup();
                    // The month is reloaded only if Cleanup completes; a failure in either step is
                    // logged and shown instead of propagating.
                    this.viewModel.SelectedMonth.ReloadTimesheets();
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// A new timesheet of an hour at the start of the core time of the selected day, opened in its form.
        /// </summary>
        private void AddTimesheet()
        {
            // ObserveOnDispatcher brings the created timesheet back to the UI thread before the
            // selected day and settings are read and its members are set.
            this.viewModel.CreateNewTimesheet().ObserveOnDispatcher().Subscribe(
                timesheet =>
                {
                    // For example, a core begin of 08:00 gives a timesheet from 08:00 to 09:00 on
                    // the selected day.
                    var beginTime = this.viewModel.SelectedDay.Add(this.viewModel.ApplicationSettings.CoreBeginTime);
                    timesheet.SetMember("APP_BeginTime", beginTime);
                    timesheet.SetMember("APP_EndTime", beginTime.AddHours(1));
                    this.viewModel.AddTimesheet(false, timesheet, true);
                },
                ex =>
                {
                    // A creation error is logged and shown, and no timesheet is added.
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                });
        }
    }
}
