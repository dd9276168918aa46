/*
 * Application module that puts the timesheet calendar in the "Content" region and adds its ribbon
 * tab. Load applies the stored module configuration, starts a one-minute timer that updates each
 * day of the selected month, and maps Ctrl+arrow keys to day and week navigation. Unload reverses
 * those steps. On the first load, when no connection name is set or the name is "Client", it waits
 * for the settings view model to report formatting profiles. It then queues APP_Timesheet queries
 * and runs them one at a time, paced by a 20-second timer and postponed while the user is active.
 * A static helper offers to start SignalTracker when it is installed beside the assembly but not
 * running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using Telerik.Windows.Controls;

using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Regions;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// One shared MEF instance, so fields such as loaded and the warm-up queues keep their values
    /// from one Unload and Load to the next.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ApplicationModuleMetadata(
        InvariantFriendlyName = "TimesheetCalendar",
        Type = typeof(TimesheetCalendarModule),
        ApplicationModuleConfigurationType = typeof(TimesheetCalendarConfiguration),
        ApplicationModuleConfigurationViewType = typeof(TimesheetCalendarConfigurationView))]
    public class TimesheetCalendarModule : ApplicationModule
    {
        private TimesheetCalendar timesheetCalendar;
        private TimesheetCalendarViewModel timesheetCalendarViewModel;
        /// <summary>
        /// Created in Load and stopped and discarded in Unload, so it ticks only while the module
        /// is loaded.
        /// </summary>
        private DispatcherTimer minuteTimer;

        /// <summary>
        /// Paces warm-up. Null means no warm-up is pending, and ExecuteWarmUpQuery then returns
        /// without doing anything.
        /// </summary>
        private DispatcherTimer warmUpQueryTimer;
        /// <summary>
        /// Query text mapped to its parameters, run with SelectAsync. Because queries are keyed by
        /// text, adding the same query twice would throw.
        /// </summary>
        private Dictionary<string, List<QueryParameter>> warmUpQueries = new Dictionary<string, List<QueryParameter>>();
        /// <summary>
        /// Queries for form include clauses that differ from the calendar's, run with
        /// SelectSingleAsync. Distinct in FindWarmUpQueries keeps their keys unique.
        /// </summary>
        private Dictionary<string, List<QueryParameter>> warmUpSelectSingleQueries = new Dictionary<string, List<QueryParameter>>();
        /// <summary>
        /// Entity names fetched through an empty-Guid proxy, used for forms that have no include
        /// clause.
        /// </summary>
        private List<string> warmUpModelEntityQueries = new List<string>();
        /// <summary>
        /// Counts how often warm-up was postponed because of user activity, across the whole queue
        /// rather than per query. Warm-up gives up at 20.
        /// </summary>
        private int warmUpAttempts;
        /// <summary>
        /// Size of the queue when it was built, used as the total in "n of total" progress
        /// messages.
        /// </summary>
        private int numberOfWarmUpQueries;
        /// <summary>
        /// Set at the end of the first Load. Later loads refresh the calendar instead of setting up
        /// warm-up.
        /// </summary>
        private bool loaded;

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// True from Load until Unload.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// True only when the SignalTracker executable is in the same folder as the executing
        /// assembly.
        /// </summary>
        public static bool IsSignalTrackerInstalled()
        {
            return File.Exists(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), @"DaldaVia.SignalTracker.UI.exe"));
        }

        /// <summary>
        /// Acts only when the application setting asks for the check and the program is installed.
        /// The one-second wait and the process check run on a worker task, so the caller's thread
        /// is not held.
        /// </summary>
        public static void SpawnSignalTrackerCheckTask(Dispatcher dispatcher)
        {
            if (DaldaViaApplication.Current.ApplicationSettings.CheckForSignalTracker && IsSignalTrackerInstalled())
            {
                // Seems that a thread is necessary in this case
                Task.Factory.StartNewWithCulture(() =>
                {
                    // Wait a short instance to make sure the other application (SignalTracker) 
                    // have time to start if was triggered by TCG application startup
                    System.Threading.Thread.Sleep(1000);

                    if (!ProcessHelper.IsApplicationAvailable("SignalTracker"))
                    {
                        // The confirm dialog is UI, so it is marshalled onto the given dispatcher.
                        // Invoke is synchronous, so the worker waits until the call returns.
                        dispatcher.Invoke((Action)(() =>
                        {
                            RadWindow.Confirm(new DialogParameters
                            {
                                Header = DaldaVia.UI.Modules.TimesheetCalendar.Properties.Resources.SignalTracker_StartTitle,
                                Content = DaldaVia.UI.Modules.TimesheetCalendar.Properties.Resources.SignalTracker_StartDescription,
                                OkButtonContent = DaldaVia.UI.Modules.TimesheetCalendar.Properties.Resources.SignalTracker_Start,
                                CancelButtonContent = DaldaVia.UI.Modules.TimesheetCalendar.Properties.Resources.SignalTracker_DoNotStart,
                                Closed = (sender, e) =>
                                {
                                    // DialogResult is a bool?, so only an explicit OK starts the
                                    // process. The start runs on its own task so the dialog
                                    // callback returns at once.
                                    if (e.DialogResult == true)
                                    {
                                        Task.Factory.StartNewWithCulture(() => ProcessHelper.StartSignalTrackerProcess()).DebugWriteExceptions();
                                    }
                                },
                                Owner = Application.Current.MainWindow
                            });
                        }));
                    }
                }).DebugWriteExceptions();
            }
        }

        /// <summary>
        /// Runs on every activation of the module. Because the instance is shared, loaded tells
        /// this first load apart from a re-load after Unload.
        /// </summary>
        public override void Load(Data.EntityObject module)
        {
            base.Load(module);

            IsActive = true;

            timesheetCalendarViewModel = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>();
            timesheetCalendar = CompositionCatalog.Current.GetExportedValue<TimesheetCalendar>();
            // Undone in Unload, so these bindings exist only while the module is shown.
            timesheetCalendar.RegisterCommandBindings();
            RegionManager.Current.ActivateView("Content", timesheetCalendar);
            RegionManager.Current.ActivateRibbonTab(CompositionCatalog.Current.GetExportedValue<TimesheetRibbonTabView>(), Properties.Resources.TimesheetModule_RibbonTitle);
            CalendarSettings calendarSettings = CompositionCatalog.Current.GetExportedValue<CalendarSettings>();
            TaskAreaContent = calendarSettings;

            // If the stored configuration is missing or of another type, the as cast yields null
            // and the view model's default form expression is left unchanged.
            var configuration = Common.Modularity.ConfigurationViewModel.DeserializeUIModuleConfiguration(module, typeof(TimesheetCalendarConfiguration)) as TimesheetCalendarConfiguration;
            if (configuration != null && !string.IsNullOrEmpty(configuration.DefaultTimesheetFormExpression))
            {
                // A leading "=" is stripped, so "=Foo" is stored as "Foo", while "Foo" is stored
                // as is.
                if (configuration.DefaultTimesheetFormExpression.StartsWith("="))
                {
                    timesheetCalendarViewModel.DefaultTimesheetFormExpression = configuration.DefaultTimesheetFormExpression.Substring(1);
                }
                else
                {
                    timesheetCalendarViewModel.DefaultTimesheetFormExpression = configuration.DefaultTimesheetFormExpression;
                }
            }

            // Detached again in Unload, so Ctrl+arrow navigation applies only while this module is
            // loaded.
            Application.Current.MainWindow.PreviewKeyDown += MainWindow_PreviewKeyDown;

            // Set datacontext connection name from module configuration
            string dataContextConnectionName = (string)module.GetMember("SYS_DefaultDataContext");
            // An empty SYS_DefaultDataContext keeps the settings' existing default. The same name
            // decides below whether warm-up is set up.
            if (!string.IsNullOrEmpty(dataContextConnectionName))
                calendarSettings.ViewModel.DefaultDataContextConnectionName = dataContextConnectionName;

            // A new timer is created on each Load because Unload stops the previous one and drops
            // it.
            minuteTimer = new DispatcherTimer();
            minuteTimer.Interval = TimeSpan.FromMinutes(1);
            minuteTimer.Tick += MinuteTimer_Elapsed;
            minuteTimer.Start();

            // The application has been unloaded and now loaded again
            if (loaded)
            {
                bool loadTimesheets = true;
                // The user flag is read only when the current user's entity defines that property;
                // otherwise the calendar is refreshed.
                if (timesheetCalendarViewModel.SelectedDataContextConnection.DataContext.Environment.CurrentUser.Entity.Properties.Contains("USR_RefreshTimesheetCalendarOnModuleChange"))
                {
                    bool? value = timesheetCalendarViewModel.SelectedDataContextConnection.DataContext.Environment.CurrentUser.GetMember("USR_RefreshTimesheetCalendarOnModuleChange") as bool?;
                    // Only an explicit false skips the refresh. True, null or a non-bool value
                    // leaves loadTimesheets true.
                    if (value.HasValue && !value.Value)
                    {
                        // Do not load months again when application is unloaded and loaded again
                        // if user expression USR_RefreshTimesheetCalendarOnModuleChange is set
                        loadTimesheets = false;
                    }
                }

                if (loadTimesheets)
                {
                    timesheetCalendarViewModel.Refresh();
                }

                // Updates the days at once instead of waiting up to a minute for the first tick.
                MinuteTimer_Elapsed(null, null);
            }
            else if (string.IsNullOrEmpty(dataContextConnectionName) || dataContextConnectionName == "Client")
            {            
                // Query to warm up and set number of queries to be executed
                CalendarSettingsViewModel settingsViewModel = CompositionCatalog.Current.GetExportedValue<CalendarSettingsViewModel>();
                // Warm-up starts from this subscription, because FindWarmUpQueries builds its
                // queue only when FormattingProfiles changes to a non-null value.
                settingsViewModel.PropertyChanged += FindWarmUpQueries;
                // A model update calls FindWarmUpQueries with null arguments. That stops any
                // pending warm-up timer without rebuilding the queue, which leaves remaining
                // queries unrun.
                EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Subscribe((Model model) => FindWarmUpQueries(null, null));
            }

            loaded = true;
        }

        /// <summary>
        /// Reverses Load's view, ribbon, key and minute-timer setup. The warm-up subscriptions stay
        /// attached, and loaded stays true so the next Load refreshes instead.
        /// </summary>
        public override void Unload()
        {
            base.Unload();

            IsActive = false;
            timesheetCalendar.UnregisterCommandBindings();
            RegionManager.Current.DeactivateView("Content", timesheetCalendar);
            RegionManager.Current.DeactivateRibbonTab(CompositionCatalog.Current.GetExportedValue<TimesheetRibbonTabView>());

            Application.Current.MainWindow.PreviewKeyDown -= MainWindow_PreviewKeyDown;

            minuteTimer.Stop();
            minuteTimer = null;
        }

        /// <summary>
        /// Every call first stops a pending warm-up. Only the FormattingProfiles change, with
        /// profiles present, builds the queue, and the handler then unsubscribes itself, so the
        /// queue is built once.
        /// </summary>
        private void FindWarmUpQueries(object sender, PropertyChangedEventArgs e)
        {
            StopWarmUpTimer();

            CalendarSettingsViewModel settingsViewModel = CompositionCatalog.Current.GetExportedValue<CalendarSettingsViewModel>();
            if (e != null && e.PropertyName == "FormattingProfiles" && settingsViewModel.FormattingProfiles != null)
            {
                settingsViewModel.PropertyChanged -= FindWarmUpQueries;

                // Warm-up always uses the connection named "Client". If no such connection exists,
                // reading DataContext from the null result throws.
                IDataContext dataContext = DataContextConnections.Current.FirstOrDefault(x => x.Name == "Client").DataContext;
                string calendarIncludeClause = Month.GetTimesheetIncludeList(dataContext);

                // Query shaped like the calendar's own timesheet load, with Guid.Empty filling
                // @Id. Only running the query matters here, not its result.
                string query = string.Format("From Current In APP_Timesheet{0} Where Current.APP_TimesheetUuid = @Id Select Current", calendarIncludeClause);
                warmUpQueries.Add(query, new List<QueryParameter> { new QueryParameter("@Id", Guid.Empty) });


                // Distinct include clauses of the APP_Timesheet Form views that differ from the
                // calendar's, so each other form shape is warmed once.
                string[] includeClauses = dataContext.Model.EntityViews
                    .Where(view => view.TargetEntity.Name == "APP_Timesheet" && view.TypeName == "DaldaVia.Data.DataModel.View.Form")
                    .Select(view => view.Configuration)
                    .Cast<Form>()
                    .Where(form => form.IncludeClause != calendarIncludeClause)
                    .Select(form => form.IncludeClause).Distinct()
                    .ToArray();

                foreach (string includeClause in includeClauses)
                {
                    // A form without an include clause is warmed by fetching the bare entity
                    // through a proxy instead of a query string.
                    if (string.IsNullOrEmpty(includeClause))
                    {
                        warmUpModelEntityQueries.Add("APP_Timesheet");
                    }
                    else
                    {
                        query = string.Format("From Current In APP_Timesheet{0} Where Current.APP_TimesheetUuid = @Id Select Current", includeClause);
                        warmUpSelectSingleQueries.Add(query, new List<QueryParameter> { new QueryParameter("@Id", Guid.Empty) });
                    }
                }

                // For example, 1 calendar query, 2 form queries and 1 entity fetch give a total of
                // 4, which becomes the denominator in status messages.
                numberOfWarmUpQueries = warmUpQueries.Count + warmUpSelectSingleQueries.Count + warmUpModelEntityQueries.Count;
                warmUpAttempts = 0;
                warmUpQueryTimer = new DispatcherTimer();
                // The first query runs 20 seconds after the queue is built. After that, each query
                // starts the next one when it finishes, so the timer matters again only after a
                // postponement.
                warmUpQueryTimer.Interval = TimeSpan.FromSeconds(20);
                warmUpQueryTimer.Tick += WarmUpQueryTimer_Elapsed;
                warmUpQueryTimer.Start();
            }
        }

        /// <summary>
        /// Takes one queued item per call and chains the next call from that query's completion or
        /// error, so queries never overlap. The timer reference doubles as the flag that warm-up is
        /// still running.
        /// </summary>
        private void ExecuteWarmUpQuery()
        {
            if (this.warmUpQueryTimer != null)
            {
                this.warmUpQueryTimer.Stop();

                // When the user interacted within the last 30 seconds, the query is postponed by
                // restarting the 20-second timer. After 20 postponements in total, warm-up ends
                // with the remaining queries unrun.
                if (ApplicationIsActive())
                {
                    warmUpAttempts++;
                    Logger.Write(LogLevel.Debug, string.Format("Delay warm up because application is active ({0} attempts)", warmUpAttempts));

                    // Clears the status bar first, so the postponement message replaces any
                    // progress text.
                    EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(string.Empty, StatusMessageType.None));

                    if (warmUpAttempts < 20 && !warmUpQueryTimer.IsEnabled) // No more than 20 attempts and if queries have already been started no more are executed
                    {
                        EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(Properties.Resources.TimesheetCalendar_PreloadQueryJobDelay, StatusMessageType.None));
                        this.warmUpQueryTimer.Start();
                        return;
                    }

                    Logger.Write(LogLevel.Info, string.Format("Stop warm up after {0} failed attempts", warmUpAttempts));
                    StopWarmUpTimer();
                }
                else if (warmUpQueries.Count == 0 && warmUpSelectSingleQueries.Count == 0 && warmUpModelEntityQueries.Count == 0)
                {
                    // All three queues are empty: clear the status text and release the timer.
                    Logger.Write(LogLevel.Info, string.Format("Warm up finished successfully", warmUpAttempts));
                    EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(string.Empty, StatusMessageType.None));
                    StopWarmUpTimer();
                }
                else
                {
                    // The as cast yields null for other IDataContext implementations. Nothing is
                    // then run and no further call is chained.
                    DataContext dataContext = DataContextConnections.Current.FirstOrDefault(x => x.Name == "Client").DataContext as DataContext;

                    if (dataContext != null)
                    {
                        // Progress index is the number of queries already taken plus one; for
                        // example, a total of 4 with 3 left shows 2 of 4.
                        string statusMessage = string.Format(Properties.Resources.TimesheetCalendar_PreloadQueryJob, numberOfWarmUpQueries - warmUpQueries.Count - warmUpSelectSingleQueries.Count - warmUpModelEntityQueries.Count + 1, numberOfWarmUpQueries);
                        EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(statusMessage, StatusMessageType.None));

                        IObservable<EntityObject> entityQuery = null;
                        string query = string.Empty;

                        // Plain queries run first, then single-select queries, then entity
                        // fetches. Each item is removed as soon as it starts, so a failed query is
                        // not retried.
                        if (warmUpQueries.Count > 0)
                        {
                            Logger.Write(LogLevel.Debug, string.Format("Start warm up query '{0}'", warmUpQueries.First().Key));

                            query = warmUpQueries.First().Key;
                            entityQuery = dataContext.SelectAsync(query, warmUpQueries.First().Value);
                            warmUpQueries.Remove(warmUpQueries.First().Key);
                        }
                        else if (warmUpSelectSingleQueries.Count > 0)
                        {
                            Logger.Write(LogLevel.Debug, string.Format("Start warm up select single query '{0}'", warmUpSelectSingleQueries.First().Key));

                            query = warmUpSelectSingleQueries.First().Key;
                            entityQuery = dataContext.SelectSingleAsync(query, warmUpSelectSingleQueries.First().Value);
                            warmUpSelectSingleQueries.Remove(warmUpSelectSingleQueries.First().Key);
                        }
                        else if (warmUpModelEntityQueries.Count > 0)
                        {
                            Logger.Write(LogLevel.Debug, string.Format("Start warm up model entity query '{0}'", warmUpModelEntityQueries.First()));

                            query = warmUpModelEntityQueries.First();
                            // A proxy with an empty id and the entity name lets SelectSingleAsync
                            // fetch by entity without a query string.
                            EntityObjectProxy proxy = new EntityObjectProxy(Guid.Empty, query);

                            entityQuery = dataContext.SelectSingleAsync(proxy, true, cache: null);
                            warmUpModelEntityQueries.Remove(warmUpModelEntityQueries.First());
                        }


                        // Callbacks run on the dispatcher thread, so the chained
                        // ExecuteWarmUpQuery also runs there. Both error and completion continue
                        // the chain, so one failing query does not end warm-up.
                        entityQuery.ObserveOnDispatcher().Subscribe(
                            eo =>
                            {
                                // We only want to trigger lazy calendar loading since it is connected to fetching the data.
                                // Therefor we just execute the query then discard the result.
                            },
                            ex =>
                            {
                                Logger.Write(LogLevel.Error, ex);

                                ExecuteWarmUpQuery();
                            },
                            () =>
                            {
                                Logger.Write(LogLevel.Debug, string.Format("Finished warm up query '{0}'", query));
                                ExecuteWarmUpQuery();
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no timer. Otherwise it stops the timer and sets it to null,
        /// which makes later ExecuteWarmUpQuery calls return at once.
        /// </summary>
        private void StopWarmUpTimer()
        {
            if (this.warmUpQueryTimer != null)
            {
                if (this.warmUpQueryTimer.IsEnabled)
                {
                    this.warmUpQueryTimer.Stop();
                }

                this.warmUpQueryTimer = null;
            }
        }

        /// <summary>
        /// True when the last recorded user interaction falls within the past 30 seconds of local
        /// time.
        /// </summary>
        private bool ApplicationIsActive()
        {
            Logger.Write(LogLevel.Debug, "Last user interaction: " + DaldaViaApplication.Current.LastUserInteraction.ToString());
            return DaldaViaApplication.Current.LastUserInteraction > DateTime.Now.AddSeconds(-30);
        }

        /// <summary>
        /// Also called directly with null arguments after a re-load. Does nothing when no month is
        /// selected.
        /// </summary>
        private void MinuteTimer_Elapsed(object sender, EventArgs e)
        {
            if (timesheetCalendarViewModel.SelectedMonth != null)
            {
                // ToList takes a copy of the day sequence before each day is updated.
                timesheetCalendarViewModel.SelectedMonth.Days.ToList().ForEach(d => d.UpdateNow());
            }
        }

        private void WarmUpQueryTimer_Elapsed(object sender, EventArgs e)
        {
            ExecuteWarmUpQuery();
        }

        /// <summary>
        /// Only Ctrl on its own counts, because Modifiers must equal Control exactly, so
        /// Ctrl+Shift+arrow passes through. Handled arrows are kept from the focused control.
        /// </summary>
        private void MainWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                if (e.Key == System.Windows.Input.Key.Left)
                {
                    DaldaViaCommands.GoToPreviousDay.Execute(null, null);
                    e.Handled = true;
                }
                else if (e.Key == System.Windows.Input.Key.Right)
                {
                    DaldaViaCommands.GoToNextDay.Execute(null, null);
                    e.Handled = true;
                }
                else if (e.Key == System.Windows.Input.Key.Up)
                {
                    DaldaViaCommands.GoToPreviousWeek.Execute(null, null);
                    e.Handled = true;
                }
                else if (e.Key == System.Windows.Input.Key.Down)
                {
                    DaldaViaCommands.GoToNextWeek.Execute(null, null);
                    e.Handled = true;
                }
            }
        }
    }
}
