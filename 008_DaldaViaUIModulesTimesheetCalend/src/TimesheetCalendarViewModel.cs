/*
 * Holds the calendar's shared state and turns user actions into loads, saves and selection
 * changes. Setting the connection builds a signal ProcessingManager from XAML definitions embedded
 * in an assembly. Setting the user, calling Refresh, or selecting a day outside the shown grid
 * makes LoadMonth build a new Month and release the old one. Two lists, timesheet ids and signal
 * containers, hold the selection. They feed SelectedItemsDuration and the input of model actions.
 * Most methods read SelectedDataContextConnection and SelectedMonth directly, so they expect a
 * connection, and usually a loaded month, to be in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Xaml;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Programmability;
using DaldaVia.SignalProcessing;
using DaldaVia.SignalProcessing.Definitions;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.TimesheetCalendar.Configuration;
using DaldaVia.UI.Modules.TimesheetCalendar.Converters;
using DaldaVia.Windows.Controls;
using ExecutionContext = DaldaVia.Data.DataModel.Actions.ExecutionContext;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// The calendar's state shared by its views: the selected connection, user, device, month and day, the
    /// selection, the template timesheets, and the processing manager that answers the signal requests.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TimesheetCalendarViewModel : ViewModel
    {
        /// <summary>
        /// Assigned only in the SelectedDataContextConnection setter, which also rebuilds
        /// ProcessingManager, so the two change together.
        /// </summary>
        private DataContextConnection selectedDataContextConnection;
        private EntityObject selectedUser;
        private EntityObject selectedDevice;
        private Month selectedMonth;
        /// <summary>
        /// Starts at today, so the first LoadMonth opens the current month. After that only
        /// SelectDay writes it, and it stores just the date part.
        /// </summary>
        private DateTime selectedDay = DateTime.Today;
        private WeekHeaderDisplayMode weekHeaderDisplayMode;
        private FormattingProfileConfiguration selectedFormattingProfileConfiguration;
        /// <summary>
        /// Cleared by AddTimesheet after each add unless ReuseTimesheetTemplate is set.
        /// </summary>
        private TemplateObject selectedTemplateEntityObject;
        /// <summary>
        /// Cached APP_TemplateQuery rows, filled only when LoadTemplateTimesheets is asked to
        /// reload. A run without a prior reload works on this list, which is empty at first.
        /// </summary>
        private List<EntityObject> templateQueryDefinitions = new List<EntityObject>();

        /// <summary>
        /// The lists start empty rather than null, so selection, duration and bindings work before
        /// anything is loaded.
        /// </summary>
        public TimesheetCalendarViewModel()
        {
            this.SelectedTimesheets = new List<Guid>();
            this.SelectedSignals = new List<SignalContainer>();
            this.Devices = new List<EntityObject>();
            this.TemplateQueries = new List<TemplateQueryContainer>();
        }

        /// <summary>
        /// Read on every access. View mode, selected device id and template reuse are stored in
        /// this settings object rather than in fields here.
        /// </summary>
        public DaldaViaApplicationSettings ApplicationSettings
        {
            get { return DaldaViaApplication.Current.ApplicationSettings; }
        }

        public CalendarViewMode CalendarViewMode
        {
            get
            {
                return this.ApplicationSettings.CalendarViewMode;
            }

            // ShowDurationTimesheetsInWeekView is derived from the view mode, so it is raised too;
            // otherwise bindings on it would keep the old value.
            set
            {
                this.ApplicationSettings.CalendarViewMode = value;
                this.OnPropertyChanged("CalendarViewMode");
                this.OnPropertyChanged("ShowDurationTimesheetsInWeekView");
            }
        }

        public bool ShowDurationTimesheetsInWeekView
        {
            // False only in Month view; true for every other CalendarViewMode.
            get { return this.CalendarViewMode != CalendarViewMode.Month; }
        }

        public WeekHeaderDisplayMode WeekHeaderDisplayMode
        {
            get
            {
                return this.weekHeaderDisplayMode;
            }

            set
            {
                this.weekHeaderDisplayMode = value;
                this.OnPropertyChanged("WeekHeaderDisplayMode");
            }
        }

        public double CalendarScrollViewerActualHeight { get; set; }

        /// <summary>
        /// Gets or sets the expression (evaluated on the timesheet) that names the form timesheets open in.
        /// </summary>
        public string DefaultTimesheetFormExpression { get; set; }

        public bool LeftMouseButtonPressed { get; set; }

        public bool FormattingProfilesLoaded { get; set; }

        public bool TimesheetEntriesLoaded { get; set; }

        public CancellationTokenSource SignalCancellationToken { get; set; }

        /// <summary>
        /// Gets the processing manager of the selected connection: it answers the signal requests of the months.
        /// </summary>
        public ProcessingManager ProcessingManager { get; private set; }

        public DataContextConnection SelectedDataContextConnection
        {
            get
            {
                return this.selectedDataContextConnection;
            }

            // The setter does not load a month; that happens once a user is set or on Refresh.
            set
            {
                this.selectedDataContextConnection = value;
                // A new manager is built for each connection and cleared with it.
                // CreateProcessingManager returns null when setup fails, so this can be null even
                // with a connection.
                this.ProcessingManager = value == null ? null : CreateProcessingManager(value);
                this.OnPropertyChanged("SelectedDataContextConnection");
            }
        }

        public EntityObject SelectedUser
        {
            get
            {
                return this.selectedUser;
            }

            // LoadMonth returns at once while no connection is set, so setting the user first
            // loads nothing until a Refresh or a later selection.
            set
            {
                this.selectedUser = value;
                this.OnPropertyChanged("SelectedUser");
                // Keeps the month already shown; before any month exists, it uses the month of
                // selectedDay.
                this.LoadMonth(this.SelectedMonth == null ? this.selectedDay.FirstDayOfMonth() : this.SelectedMonth.BeginTime);
            }
        }

        public List<EntityObject> Devices { get; private set; }

        public EntityObject SelectedDevice
        {
            get
            {
                return this.selectedDevice;
            }

            // A null device leaves the stored SelectedDeviceId unchanged. The month's signals are
            // loaded again after every assignment, null included.
            set
            {
                this.selectedDevice = value;
                if (value != null)
                {
                    this.ApplicationSettings.SelectedDeviceId = value.ObjectUuid;
                }

                this.OnPropertyChanged("SelectedDevice");
                if (this.SelectedMonth != null)
                {
                    this.SelectedMonth.LoadSignals();
                }
            }
        }

        public Month SelectedMonth
        {
            get
            {
                return this.selectedMonth;
            }

            // Only LoadMonth replaces the month.
            private set
            {
                this.selectedMonth = value;
                this.OnPropertyChanged("SelectedMonth");
            }
        }

        /// <summary>
        /// Read-only here; SelectDay and LoadMonth set the backing field.
        /// </summary>
        public DateTime SelectedDay
        {
            get { return this.selectedDay; }
        }

        public FormattingProfileConfiguration SelectedFormattingProfileConfiguration
        {
            get
            {
                return this.selectedFormattingProfileConfiguration;
            }

            // The static converter profile is set before the change notification, so converters
            // re-evaluated by that notification already use the new profile.
            set
            {
                this.selectedFormattingProfileConfiguration = value;
                FormattingProfileConverter.FormattingProfileConfiguration = value;
                this.OnPropertyChanged("SelectedFormattingProfileConfiguration");
            }
        }

        /// <summary>
        /// Gets the ids of the selected timesheets.
        /// </summary>
        public List<Guid> SelectedTimesheets { get; private set; }

        public List<SignalContainer> SelectedSignals { get; private set; }

        /// <summary>
        /// Gets the hours of the selected timesheets and signals together.
        /// </summary>
        public decimal SelectedItemsDuration { get; private set; }

        /// <summary>
        /// AddTimesheet reads this to decide whether the chosen template stays selected after a
        /// timesheet is added.
        /// </summary>
        public bool ReuseTimesheetTemplate
        {
            get { return this.ApplicationSettings.ReuseTimesheetTemplate; }
            set { this.ApplicationSettings.ReuseTimesheetTemplate = value; }
        }

        /// <summary>
        /// Gets or sets the template new timesheets take their values from.
        /// </summary>
        public TemplateObject SelectedTemplateEntityObject
        {
            get
            {
                return this.selectedTemplateEntityObject;
            }

            set
            {
                this.selectedTemplateEntityObject = value;
                this.OnPropertyChanged("SelectedTemplateEntityObject");
            }
        }

        /// <summary>
        /// Gets the template queries (APP_TemplateQuery) that are not hidden, with the timesheets each returns.
        /// </summary>
        public List<TemplateQueryContainer> TemplateQueries { get; private set; }

        /// <summary>
        /// Adds the relation paths the expression reads from a timesheet to the list (the includes of the
        /// calendar's timesheet query).
        /// </summary>
        public static void GetMemberAccesses(IDataContext dataContext, string expression, List<string> list)
        {
            // A null or empty expression adds nothing to the list.
            if (string.IsNullOrEmpty(expression))
            {
                return;
            }

            // Relations are resolved against the APP_Timesheet entity. The Contains check lets
            // several expressions be fed into one list without duplicate include paths.
            foreach (var relation in ExpressionCompiler.GetParticipatingRelations(expression, dataContext.Model.Entities["APP_Timesheet"], dataContext.Model))
            {
                if (!list.Contains(relation))
                {
                    list.Add(relation);
                }
            }
        }

        /// <summary>
        /// Selects a day; the month shown is the display date's when its grid holds the day, else the day's.
        /// </summary>
        /// <returns><c>true</c> when the selected day or month changed.</returns>
        public bool SelectDay(DateTime displayDate, DateTime selectedDate)
        {
            // The time part is dropped so the day compares equal to each Day's BeginTime.
            var day = selectedDate.Date;
            var month = displayDate.FirstDayOfMonth();
            // The grid covers 42 days (six weeks of seven) from this Monday-based start. A day 0
            // to 41 days after it stays on the display month; anything earlier or later switches
            // to the day's own month.
            var firstDayInGrid = month.FirstDayOfWeek(DayOfWeek.Monday);
            if (day < firstDayInGrid || day > firstDayInGrid.AddDays(41))
            {
                month = day.FirstDayOfMonth();
            }

            // Computed before the field is overwritten; it is returned when the month is
            // unchanged.
            var dayChanged = day != this.selectedDay;
            this.selectedDay = day;
            // A month change returns true even if the day is the same. LoadMonth then sets the day
            // flags and raises SelectedDay itself.
            if (this.SelectedMonth == null || this.SelectedMonth.BeginTime != month)
            {
                this.LoadMonth(month);
                return true;
            }

            if (dayChanged)
            {
                // Every day's flag is rewritten, so only the day matching the new date stays
                // selected.
                this.SelectedMonth.Days.ToList().ForEach(d => d.IsSelected = d.BeginTime == day);
                this.OnPropertyChanged("SelectedDay");
                // Key figures are recomputed after the day flags change. When neither day nor
                // month changed, nothing is raised and false is returned.
                this.SelectedMonth.UpdateTimesheetEntryKeyFigures();
            }

            return dayChanged;
        }

        /// <summary>
        /// Loads the devices of the connection; the selected device is the last one chosen, else this machine's.
        /// </summary>
        public IObservable<EntityObject> LoadDevices()
        {
            // Rows are collected in a local list and published only on completion, so Devices
            // switches from the old list to the full new one in one step.
            var devices = new List<EntityObject>();
            this.AddJob(Properties.Resources.TimesheetCalendar_LoadDevicesJob);
            // ObserveOnDispatcher runs the Do callbacks on the dispatcher, where the property
            // notifications for bindings are raised.
            return this.SelectedDataContextConnection.DataContext.SelectAsync("From D In Device Order By D.DeviceName Select D")
                .ObserveOnDispatcher()
                .Do(
                    devices.Add,
                    ex => this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadDevicesJob),
                    () =>
                    {
                        this.Devices = devices;
                        // Fallback order is the stored SelectedDeviceId, then
                        // ApplicationSettings.DeviceId, then the first device by name, then null
                        // for an empty list. It writes the field, not the property, so the
                        // settings are not changed and signals are not reloaded here.
                        this.selectedDevice = devices.FirstOrDefault(d => d.ObjectUuid == this.ApplicationSettings.SelectedDeviceId)
                            ?? devices.FirstOrDefault(d => d.ObjectUuid == this.ApplicationSettings.DeviceId)
                            ?? devices.FirstOrDefault();
                        this.OnPropertyChanged("Devices");
                        this.OnPropertyChanged("SelectedDevice");
                        this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadDevicesJob);
                    });
        }

        /// <summary>
        /// Loads the selected month again (after the module was shown again).
        /// </summary>
        public void Refresh()
        {
            // Uses the same month choice as the SelectedUser setter: the current month's start, or
            // selectedDay's month when none is loaded.
            this.LoadMonth(this.SelectedMonth == null ? this.selectedDay.FirstDayOfMonth() : this.SelectedMonth.BeginTime);
        }

        public void ClearPreparedQueries()
        {
            // Works on the FullDataContext, where PrepareSelectTimesheetQuery prepares its query.
            this.SelectedDataContextConnection.FullDataContext.ClearPreparedQueries();
        }

        /// <summary>
        /// Prepares the query that reloads a single timesheet of the calendar.
        /// </summary>
        public void PrepareSelectTimesheetQuery()
        {
            try
            {
                var dataContext = this.SelectedDataContextConnection.FullDataContext;
                // The include list from Month.GetTimesheetIncludeList is placed after the entity
                // name, so the prepared query loads the same relations as the month's timesheet
                // query.
                var query = string.Format("From Current In APP_Timesheet{0} Where Current.APP_TimesheetUuid = @Id Select Current", Month.GetTimesheetIncludeList(dataContext));
                // @Id is declared with a Guid value, so the prepared query takes a timesheet id.
                dataContext.PrepareQuery(query, new[] { new QueryParameter("@Id", Guid.Empty) }, new SelectSettings());
            }
            catch (Exception ex)
            {
                // A failed preparation is only logged as a warning; the calendar goes on without
                // the prepared query.
                Logger.Write(LogLevel.Warning, ex, "The timesheet query could not be prepared.");
            }
        }

        /// <summary>
        /// Creates a timesheet of the selected user with the values of the selected template.
        /// </summary>
        public IObservable<EntityObject> CreateNewTimesheet()
        {
            EntityObject temporaryTimesheet;
            // The out value is discarded; it is always null anyway.
            return this.CreateNewTimesheet(out temporaryTimesheet);
        }

        /// <summary>
        /// Creates a timesheet of the selected user with the values of the selected template. The timesheet is
        /// created at once, so no temporary timesheet is handed out.
        /// </summary>
        public IObservable<EntityObject> CreateNewTimesheet(out EntityObject temporaryTimesheet)
        {
            temporaryTimesheet = null;
            var dataContext = this.SelectedDataContextConnection.DataContext;
            // The object is only created in memory with the context's environment; nothing is
            // saved here.
            var timesheet = dataContext.Model.Entities["APP_Timesheet"].CreateEntityObject<EntityObject>(dataContext.Environment);
            if (this.SelectedTemplateEntityObject != null)
            {
                var template = this.SelectedTemplateEntityObject.EntityObject.Timesheet;
                // BeginTime, EndTime and calculated properties are skipped, so the caller must set
                // the times. AddTimesheet reads BeginTime to choose the day to reload.
                foreach (var property in template.Entity.Properties.Where(p => !(p is CalculatedProperty) && p.NonPrefixedName != "BeginTime" && p.NonPrefixedName != "EndTime"))
                {
                    TimesheetTemplateHelper.TrySetMemberFromTemplate(timesheet, template, property);
                }

                // Relations are copied as well, including any APP_UserDetail relation the template
                // has.
                foreach (var relation in template.Entity.Relations)
                {
                    TimesheetTemplateHelper.TrySetMemberFromTemplate(timesheet, template, relation);
                }
            }

            // Set after the template copy, so the selected user replaces any user relation copied
            // from the template.
            timesheet.SetMember("APP_UserDetail", this.SelectedUser);
            // Observable.Return emits this single timesheet to each subscriber and then completes.
            return Observable.Return(timesheet);
        }

        /// <summary>
        /// Adds a new timesheet: it opens in its form, or is saved at once when a template is used that does not
        /// always open the form.
        /// </summary>
        public void AddTimesheet(bool isDurationTimesheet, EntityObject timesheet, bool openForm)
        {
            // Set before either branch, so both the form and the direct save see the flag.
            timesheet.SetMember("APP_IsDurationTimesheet", isDurationTimesheet);
            try
            {
                // The form opens only when openForm is true and there is no template, or the
                // template has AlwaysOpenForm. With openForm false, or a template without
                // AlwaysOpenForm, the timesheet is saved directly.
                if (openForm && (this.SelectedTemplateEntityObject == null || this.SelectedTemplateEntityObject.AlwaysOpenForm))
                {
                    this.EditTimesheet(timesheet);
                }
                else
                {
                    // BeginTime must already hold a DateTime; its date is both the old and the new
                    // day to reload after saving.
                    this.SaveTimesheet(timesheet, ((DateTime)timesheet.GetMember("BeginTime", true)).Date);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
                // After the error is shown, the month's timesheets are loaded again from the
                // store.
                this.SelectedMonth.ReloadTimesheets(true);
            }

            // Runs after the try/catch, so the template is cleared after a failed add as well,
            // unless reuse is on.
            if (!this.ReuseTimesheetTemplate)
            {
                this.SelectedTemplateEntityObject = null;
            }
        }

        /// <summary>
        /// Opens the timesheet in its form; the month's timesheets are loaded again when the form saved.
        /// </summary>
        public void EditTimesheet(EntityObject timesheet)
        {
            // Stays null when no expression is set or when the expression does not yield a string.
            string formName = null;
            if (!string.IsNullOrEmpty(this.DefaultTimesheetFormExpression))
            {
                formName = timesheet.Evaluate<object>(this.DefaultTimesheetFormExpression, this.SelectedDataContextConnection.DataContext.Environment) as string;
            }

            // Runs when the form closes. Any response except Cancel reloads whichever month is
            // selected at that moment; the null check covers the case where no month is loaded.
            Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> closed = (response, e) =>
            {
                if (response != ShowFormEventResponse.Cancel && this.SelectedMonth != null)
                {
                    this.SelectedMonth.ReloadTimesheets(true);
                }
            };

            // A new timesheet is passed as the object itself because it is not stored yet; an
            // existing one is passed by its id.
            var args = timesheet.IsNew
                ? new ShowFormEventArgs(timesheet, this.SelectedDataContextConnection, timesheet.ModelEntityName, formName, null, closed)
                : new ShowFormEventArgs(timesheet.ObjectUuid, this.SelectedDataContextConnection, timesheet.ModelEntityName, formName, null, closed);
            EventAggregator.Instance.GetEvent<ShowFormEvent>().Publish(args);
        }

        public void SaveTimesheet(EntityObject timesheet, DateTime day)
        {
            // For a timesheet that did not move, only its own day is reloaded.
            this.SaveTimesheet(timesheet, day, day);
        }

        /// <summary>
        /// Saves the timesheet and loads the timesheets and signals of the day it left and the day it is on.
        /// </summary>
        public void SaveTimesheet(EntityObject timesheet, DateTime oldDay, DateTime newDay)
        {
            // The job is removed in finally, so it disappears even when SaveObject throws. The
            // exception still reaches the caller, and the reload below is skipped.
            this.AddJob(Properties.Resources.TimesheetCalendar_SaveTimesheetJob);
            try
            {
                this.SelectedDataContextConnection.DataContext.SaveObject(timesheet);
            }
            finally
            {
                this.RemoveJob(Properties.Resources.TimesheetCalendar_SaveTimesheetJob);
            }

            // Distinct collapses a same-day save to one day. A move from one day to another
            // reloads both.
            this.SelectedMonth.ReloadTimesheets(new[] { oldDay.Date, newDay.Date }.Distinct().ToArray(), true);
        }

        /// <summary>
        /// Selects a timesheet (added to the selection with Ctrl; a right click keeps a selection it belongs to).
        /// </summary>
        public void SelectTimesheet(Guid timesheetUuid, bool addToSelection, DateTime day, bool leftButton)
        {
            // Ctrl-click on a selected id removes it; Ctrl-click on an unselected id adds it. A
            // right click on an id that is already selected leaves the selection as it is. Any
            // other click replaces the whole selection, signals included, with this id.
            if (addToSelection && this.SelectedTimesheets.Contains(timesheetUuid))
            {
                this.SelectedTimesheets.Remove(timesheetUuid);
            }
            else if (addToSelection || (!leftButton && this.SelectedTimesheets.Contains(timesheetUuid)))
            {
                if (!this.SelectedTimesheets.Contains(timesheetUuid))
                {
                    this.SelectedTimesheets.Add(timesheetUuid);
                }
            }
            else
            {
                // Passing false skips the notification here, because NotifySelectionChanged runs
                // once at the end.
                this.ClearSelectedItems(false);
                this.SelectedTimesheets.Add(timesheetUuid);
            }

            // The current month's start is passed as the display date, so the month only changes
            // when the clicked day lies outside its 42-day grid.
            this.SelectDay(this.SelectedMonth.BeginTime, day);
            this.NotifySelectionChanged();
        }

        /// <summary>
        /// Selects a signal (added to the selection with Ctrl).
        /// </summary>
        public void SelectSignal(SignalContainer signal, bool addToSelection, DateTime day, bool leftButton)
        {
            // Follows the same rules as SelectTimesheet. Membership is checked with List.Contains
            // on SignalContainer.
            if (addToSelection && this.SelectedSignals.Contains(signal))
            {
                this.SelectedSignals.Remove(signal);
            }
            else if (addToSelection || (!leftButton && this.SelectedSignals.Contains(signal)))
            {
                if (!this.SelectedSignals.Contains(signal))
                {
                    this.SelectedSignals.Add(signal);
                }
            }
            else
            {
                this.ClearSelectedItems(false);
                this.SelectedSignals.Add(signal);
            }

            this.SelectDay(this.SelectedMonth.BeginTime, day);
            this.NotifySelectionChanged();
        }

        /// <summary>
        /// With updateDuration false, the caller must raise the selection notification itself.
        /// </summary>
        public void ClearSelectedItems(bool updateDuration = true)
        {
            this.SelectedTimesheets.Clear();
            this.SelectedSignals.Clear();
            if (updateDuration)
            {
                this.NotifySelectionChanged();
            }
        }

        /// <summary>
        /// Sums the hours of the selected timesheets and signals.
        /// </summary>
        public void UpdateSelectedItemsDuration(bool notify = true)
        {
            // With no month or no loaded timesheets, the timesheet part is zero. Selected ids that
            // are not in the loaded month's timesheets add nothing.
            var timesheets = this.SelectedMonth == null || this.SelectedMonth.Timesheets == null
                ? Enumerable.Empty<TimesheetContainer>()
                : this.SelectedMonth.Timesheets.Where(t => this.SelectedTimesheets.Contains(t.Timesheet.ObjectUuid));
            // Signals count whatever month is shown. For example, a timesheet from 9:00 to 12:30
            // gives 3.5 hours; with one selected 45-minute signal (0.75 hours), the total is 4.25.
            var hours = timesheets.Sum(t => (t.EndTime - t.BeginTime).TotalHours) + this.SelectedSignals.Sum(s => (s.EndTime - s.BeginTime).TotalHours);
            this.SelectedItemsDuration = (decimal)hours;
            // Passing false updates the value without raising a notification.
            if (notify)
            {
                this.OnPropertyChanged("SelectedItemsDuration");
            }
        }

        /// <summary>
        /// Runs the model action on the selected timesheets and loads the month's timesheets when it finished.
        /// </summary>
        public void ExecuteAction(string actionName)
        {
            ModelAction action;
            // A null or unknown action name returns before any job is added, so no job is left
            // open.
            if (actionName == null || !this.SelectedDataContextConnection.DataContext.Model.Actions.TryGetValue(actionName, out action))
            {
                return;
            }

            // Both callbacks passed below remove this job, whichever of them the handler calls.
            this.AddJob(Properties.Resources.TimesheetCalendar_ExecuteAction);
            EventAggregator.Instance.GetEvent<ExecuteActionEvent>().Publish(new ExecuteActionEventArgs(
                this.SelectedDataContextConnection,
                action,
                this.SelectedDataContextConnection.DataContext.Model.Entities["APP_Timesheet"],
                this.GetSelectedTimesheets(),
                result =>
                {
                    this.RemoveJob(Properties.Resources.TimesheetCalendar_ExecuteAction);
                    if (result.Exception != null)
                    {
                        // After an error is shown, the month is still reloaded.
                        ErrorDialog.ShowErrorMessage(result.Exception);
                    }

                    this.SelectedMonth.ReloadTimesheets(true);
                },
                () => this.RemoveJob(Properties.Resources.TimesheetCalendar_ExecuteAction),
                true,
                null));
        }

        public bool CanExecuteAction(string actionName)
        {
            ModelAction action;
            // Without a connection, or when the name is null or unknown, the action counts as not
            // executable.
            if (actionName == null || this.SelectedDataContextConnection == null || !this.SelectedDataContextConnection.DataContext.Model.Actions.TryGetValue(actionName, out action))
            {
                return false;
            }

            // Uses the same data context, APP_Timesheet entity and selected timesheets that
            // ExecuteAction passes. The result is true only when the status is exactly Executable.
            var context = new ExecutionContext
            {
                IDataContext = this.SelectedDataContextConnection.DataContext,
                ModelEntity = this.SelectedDataContextConnection.DataContext.Model.Entities["APP_Timesheet"],
                InputSet = this.GetSelectedTimesheets(),
            };
            return action.GetStatus(context) == Status.Executable;
        }

        public void LoadTemplateTimesheets(bool reloadTemplateQueries)
        {
            // With runTemplateQueries false, the queries run only when they are also reloaded.
            this.LoadTemplateTimesheets(reloadTemplateQueries, false);
        }

        /// <summary>
        /// Loads the template timesheets: the template queries (APP_TemplateQuery) are read again when asked
        /// for, and run again (for the selected user) when read or asked for.
        /// </summary>
        public void LoadTemplateTimesheets(bool reloadTemplateQueries, bool runTemplateQueries)
        {
            // Connections whose model has no APP_TemplateQuery entity return here with no
            // notification, and TemplateQueries keeps its value.
            if (this.SelectedDataContextConnection == null || !this.SelectedDataContextConnection.DataContext.Model.Entities.Contains("APP_TemplateQuery"))
            {
                return;
            }

            var dataContext = this.SelectedDataContextConnection.DataContext;
            if (reloadTemplateQueries)
            {
                // Definitions are read in APP_SortOrder order, and that order carries over to
                // TemplateQueries.
                this.templateQueryDefinitions = dataContext.Select("From Q In APP_TemplateQuery Order By Q.APP_SortOrder Select Q").ToList();
            }

            // Without a selected user nothing runs, but TemplateQueries is still notified below.
            if ((reloadTemplateQueries || runTemplateQueries) && this.SelectedUser != null)
            {
                // A null hidden list in the settings means no query is hidden.
                var hidden = this.ApplicationSettings.HiddenTemplateQueries ?? new Guid[0];
                var templateQueries = new List<TemplateQueryContainer>();
                foreach (var definition in this.templateQueryDefinitions.Where(q => !hidden.Contains(q.ObjectUuid)))
                {
                    try
                    {
                        // Each definition stores its query text in APP_Query. It runs with
                        // @UserDetailUuid set to the selected user's id.
                        var timesheets = dataContext.Select((string)definition.GetMember("APP_Query"), new[] { new QueryParameter("@UserDetailUuid", this.SelectedUser.ObjectUuid) });
                        templateQueries.Add(new TemplateQueryContainer
                        {
                            TemplateQuery = definition,
                            TemplateObjects = timesheets.Select(t => new TemplateObject { Title = t.ToString(), EntityObject = new TimesheetContainer(t) }).ToList(),
                        });
                    }
                    catch (Exception ex)
                    {
                        // A failing query is logged and left out while the others are still
                        // listed. For example, three definitions where the middle one fails give
                        // two containers.
                        Logger.Write(LogLevel.Error, ex, "Template query {0} failed.", definition.GetMember("APP_TemplateQueryName"));
                    }
                }

                // The list is replaced as a whole, and the notification below tells bindings about
                // it.
                this.TemplateQueries = templateQueries;
            }

            // Raised even when nothing was reloaded or rerun.
            this.OnPropertyChanged("TemplateQueries");
        }

        private static ProcessingManager CreateProcessingManager(DataContextConnection connection)
        {
            try
            {
                Processing definitions;
                // The definitions are read again from the embedded resource of the Processing
                // type's assembly each time a connection is selected; the stream is disposed after
                // loading.
                using (var stream = typeof(Processing).Assembly.GetManifestResourceStream("DaldaVia.SignalProcessing.Definitions.Processing.xaml"))
                {
                    definitions = (Processing)XamlServices.Load(stream);
                }

                var dataContext = connection.FullDataContext;
                // A blob storage path is passed only for LocalBlobStorage; any other storage gives
                // null.
                var blobStorage = dataContext.DbClient.BlobStorage as LocalBlobStorage;
                // The full data context is passed as two separate arguments, together with the
                // client's connection string.
                return new ProcessingManager(definitions, dataContext, dataContext, dataContext.DbClient.ConnectionString, blobStorage == null ? null : blobStorage.BlobStoragePath);
            }
            catch (Exception ex)
            {
                // Without a processing manager the calendar shows no signals.
                Logger.Write(LogLevel.Error, ex, "The signal processing could not be set up.");
                return null;
            }
        }

        private void LoadMonth(DateTime month)
        {
            // Without a user or a connection, nothing is built and the previous month stays
            // selected.
            if (this.SelectedUser == null || this.SelectedDataContextConnection == null)
            {
                return;
            }

            // A selected day of the grid outside the month (the weeks around it) is selected after the month is made.
            var newMonth = new Month(this.selectedDay.FirstDayOfMonth() == month ? this.selectedDay : month, this.SelectedUser, this.SelectedDataContextConnection);
            // Days are flagged on the new month before it becomes SelectedMonth, so bindings never
            // see it without a selected day.
            newMonth.Days.ToList().ForEach(d => d.IsSelected = d.BeginTime == this.selectedDay);
            // The old month is released only after the new one exists. The null-conditional call
            // covers the first load.
            this.SelectedMonth?.Release();
            this.SelectedMonth = newMonth;
            // SelectedDay is raised here because SelectDay returns right after LoadMonth on a
            // month change and does not raise it itself.
            this.OnPropertyChanged("SelectedDay");
        }

        private IEnumerable<EntityObject> GetSelectedTimesheets()
        {
            // Only selected ids found among the loaded month's timesheets are returned, as an
            // array snapshot. With no month or no timesheets, the result is empty.
            return this.SelectedMonth == null || this.SelectedMonth.Timesheets == null
                ? new EntityObject[0]
                : this.SelectedMonth.Timesheets.Where(t => this.SelectedTimesheets.Contains(t.Timesheet.ObjectUuid)).Select(t => t.Timesheet).ToArray();
        }

        private void NotifySelectionChanged()
        {
            if (this.SelectedMonth != null && this.SelectedMonth.Timesheets != null)
            {
                // Every container raises IsSelected, not only the changed ones, so bindings
                // re-read each selection state.
                this.SelectedMonth.Timesheets.ForEach(t => t.NotifyPropertyChanged("IsSelected"));
            }

            // Recomputes and raises SelectedItemsDuration after the selection flags.
            this.UpdateSelectedItemsDuration();
        }
    }
}
