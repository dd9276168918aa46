/*
 * Builds a six-week, Monday-first calendar grid for one user's month and fills it asynchronously
 * with timesheets, planning records (legal holidays, vacations, compensatory time, sick leaves,
 * weekly hours of work) and device signals. It then derives actual, planned, milestone and
 * deviation hours and the per-value key figures shown in the formatting-profile legend. The
 * constructor builds the Day list, hooks a handler onto the shared formatting settings and starts
 * LoadData. Each query publishes its result on the dispatcher and calls
 * UpdateTimesheetEntryKeyFigures, which only computes once every required collection has arrived.
 * Signal loads share one cancellation source on the view model, so a new load cancels the previous
 * one, and Release must be called to detach the settings handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.SignalProcessing;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.UI.Common;
using DaldaVia.UI.Modules.TimesheetCalendar.Configuration;
using FormattingPropertyValue = DaldaVia.UI.Modules.TimesheetCalendar.Configuration.FormattingPropertyValue;
using DaldaVia.UI.Modules.TimesheetCalendar.Options;
using DaldaVia.UI.Modules.TimesheetCalendar.Properties;
using DaldaVia.Windows.Controls;
using DaldaVia.UI.Common.Composition;
using System.Reactive.Linq;
using DaldaVia.Programmability.Functions;
using DaldaVia.UI.Common.Settings;
using DaldaVia.Data.Database;
using System.Windows.Media;
using System.Threading;
using System.Windows;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
	/// <summary>
	/// Acts as both the data holder for one displayed month and the object bound by the view. Most
	/// public members raise PropertyChanged so that the bindings refresh when an asynchronous load
	/// finishes.
	/// </summary>
	public class Month : TimeUnit
	{
		#region Member

		/// <summary>
		/// Connection used for every query in this class. LoadData and LoadTimesheets query through
		/// its FullDataContext, and the global settings are read from its DataContext.
		/// </summary>
		DataContextConnection dataContextConnection;

		/// <summary>
		/// Monday on or before the first of the month. This is the start of the grid and of every
		/// query range.
		/// </summary>
		DateTime firstDayInCalendar;
		/// <summary>
		/// Always firstDayInCalendar plus 41 days, so the grid spans exactly 42 days (six full
		/// weeks). It is the inclusive end of every query and signal range.
		/// </summary>
		DateTime lastDayInCalendar;

		/// <summary>
		/// Backing fields for actual booked hours for the selected day, its week and the month.
		/// They are written only by UpdateTimesheetEntryKeyFigures.
		/// </summary>
		private decimal timesheetEntriesDay;
		private decimal timesheetEntriesWeek;
		private decimal timesheetEntriesMonth;

		/// <summary>
		/// Planned hours of work over the full day, week and month periods.
		/// </summary>
		private decimal hoursPerDay;
		private decimal hoursPerWeek;
		private decimal hoursPerMonth;

		/// <summary>
		/// Planned hours with the period end clipped to today. This makes the target of "hours due
		/// so far" comparable with the actual hours.
		/// </summary>
		private decimal milestoneHoursPerDay;
		private decimal milestoneHoursPerWeek;
		private decimal milestoneHoursPerMonth;

		/// <summary>
		/// Actual minus milestone hours for each period. A negative value means fewer hours are
		/// booked than are due so far.
		/// </summary>
		private decimal deviationHoursPerDay;
		private decimal deviationHoursPerWeek;
		private decimal deviationHoursPerMonth;

		/// <summary>
		/// View model taken from the composition catalog. It owns jobs, devices, the processing
		/// manager and the signal cancellation token that all months share.
		/// </summary>
		TimesheetCalendarViewModel timesheetCalendarViewModel;

		/// <summary>
		/// Kept in a field so that Release can detach the exact same delegate from the shared
		/// settings object.
		/// </summary>
		private PropertyChangedEventHandler formattingProfilesSettingsChanged;

		#endregion Member

		#region Constructors

		/// <summary>
		/// Sets up the grid and starts loading at once, so a Month begins filling itself as soon as
		/// it is constructed. The date is both the month to show and the day to mark as selected.
		/// </summary>
		public Month(DateTime date, EntityObject user, DataContextConnection dataContextConnection)
		{
			this.dataContextConnection = dataContextConnection;

			User = user;
			// Both bounds are derived from the given date. For any day in March, BeginTime is 1
			// March 00:00 and EndTime is 31 March 23:59:59.
			BeginTime = date.FirstDayOfMonth();
			// Adding one day and subtracting one second makes EndTime the last second of the month
			// rather than its midnight. The Month view-mode filter compares against EndTime.Date.
			EndTime = date.LastDayOfMonth().AddDays(1).AddSeconds(-1);

			this.Days = new List<Day>();

			this.TimesheetCalendarViewModel = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>();

			// Walks backwards from the first of the month until it reaches a Monday. If the first
			// falls on a Wednesday, two steps lead back to the preceding Monday; if it is already
			// a Monday, no step is taken.
			this.firstDayInCalendar = this.BeginTime;
			while (this.firstDayInCalendar.DayOfWeek != DayOfWeek.Monday)
			{
				this.firstDayInCalendar = this.firstDayInCalendar.AddDays(-1);
			}

			// 41 added days give a 42-day, inclusive range. Six rows of seven cells can hold any
			// month whatever weekday it starts on.
			this.lastDayInCalendar = this.firstDayInCalendar.AddDays(41);

			int i = 0;
			// Creates one Day per date up to lastDayInCalendar inclusive. LoadSignals later finds
			// days with Single by BeginTime, so each date it iterates must have exactly one Day
			// here, or Single throws.
			for (var workingDay = this.BeginTime.FirstDayOfWeek(DayOfWeek.Monday); workingDay <= this.lastDayInCalendar; workingDay = workingDay.AddDays(1))
			{
                // The running index i numbers the cells from 0. Selection uses exact DateTime
                // equality, so a date that carries a time of day selects no cell and SelectedDay
                // falls back to BeginTime.
                this.Days.Add(new Day(workingDay, this, i++) { IsSelected = workingDay == date });
			}

			// Recomputes the legend when the view mode (day, week or month) or the ordering option
			// of the formatting profiles changes.
			this.formattingProfilesSettingsChanged = new PropertyChangedEventHandler((sender, e) =>
				{
					// Compares property names as literal strings, so renaming either settings
					// property without updating these strings silently stops the refresh.
					if (e.PropertyName == "FormattingProfileViewMode" || e.PropertyName == "OrderByValue")
					{
						this.UpdateKeyFigureValuesOfFormattingProfile();
					}
				});
			((TileViewSettings)this.TimesheetCalendarViewModel.ApplicationSettings.FormattingProfilesSettings).PropertyChanged += this.formattingProfilesSettingsChanged;

			// Must run last: LoadData reads the fields set above, including the grid bounds, User
			// and the view model.
			this.LoadData();
		}

		#endregion Constructors

		/// <summary>
		/// Removes this month's handler from the shared settings, once another month replaces it.
		/// </summary>
		internal void Release()
		{
			((TileViewSettings)this.TimesheetCalendarViewModel.ApplicationSettings.FormattingProfilesSettings).PropertyChanged -= this.formattingProfilesSettingsChanged;
		}

		/// <summary>
		/// Twelve signal names requested for the selected device. Both arrays are shared static
		/// arrays, so code that modifies an element returned here changes it for every month.
		/// </summary>
		public static string[] SignalNamesAllDevices { get { return signalNamesAllDevices; } }
		public static string[] SignalNamesPerDevice { get { return signalNamesPerDevice; } }
		private static string[] signalNamesAllDevices = new string[]
		{ 
			"UnbookedActivity", 
			"BookedActivity", 
			"OtherBooked", 
			"OtherComputerActivity", 
			"PhoneCalls", 
            "ShortMessages",
			"WorkItemChanges", 
			"ChangeSets",
			"Email",
			"UserNotes",
			"NonAllDayOutlookAppointments",
			"AllDayOutlookAppointments"
		};

		/// <summary>
		/// Returns the full list, or a copy without the two names containing "OutlookAppointments"
		/// (ten names remain). Either the global setting or the argument is enough to trigger the
		/// filter.
		/// </summary>
		private string[] GetSignalNamesAllDevices(bool skipOutlookCalendarItems)
		{
			if (DaldaViaApplication.Current.ApplicationSettings.SkipOutlookCalendarItems || skipOutlookCalendarItems)
			{
				return signalNamesAllDevices.Where(s => !s.Contains("OutlookAppointments")).ToArray();
			}

			return signalNamesAllDevices;
		}

		/// <summary>
		/// Signals requested separately for every visible device, not only the selected one.
		/// </summary>
		private static string[] signalNamesPerDevice = new string[]
		{ 
			"UserActive", 
			"ComputerActiveOnly"
		};

        /// <summary>
        /// Reads the selection from the Day cells on each call, so it follows clicks in the grid.
        /// When no cell is selected it yields the first of the month.
        /// </summary>
        public DateTime SelectedDay
        {
            get
            {
                var selectedDay = this.Days.FirstOrDefault(d => d.IsSelected);
                if (selectedDay != null)
                    return selectedDay.BeginTime;
                return this.BeginTime;
            }
        }

		#region Properties

        /// <summary>
        /// Cells of the grid in date order, created once by the constructor. Other methods look
        /// days up by BeginTime and never add or remove cells.
        /// </summary>
        public ICollection<Day> Days { get; private set; }
		public EntityObject User { get; private set; }

		#region PlanningData

		/// <summary>
		/// Planning collections stay null until their query completes.
		/// UpdateTimesheetEntryKeyFigures treats null as "not loaded yet", and a failed query
		/// leaves its collection null.
		/// </summary>
		public IEnumerable<EntityObject> Vacations { get; private set; }
		public IEnumerable<EntityObject> CompensatoryTime { get; private set; }
		public IEnumerable<EntityObject> LegalHolidays { get; private set; }
		public IEnumerable<EntityObject> SickLeaves { get; private set; }
		public IEnumerable<EntityObject> WeeklyHoursOfWork { get; private set; }

		#endregion PlanningData

		#region ActualData

		/// <summary>
		/// Null until the first whole-grid timesheet load completes. Partial reloads edit this list
		/// in place, so they require a prior full load.
		/// </summary>
		public List<TimesheetContainer> Timesheets { get; private set; }
		/// <summary>
		/// Builds a chain of Include clauses that LoadTimesheets splices directly after the entity
		/// name of its query. Members come from the formatting-profile expressions, the read-only
		/// expression and every relation of APP_Timesheet. For a list of Project and Task, the
		/// result is .Include("Project").Include("Task"); an empty list gives an empty string.
		/// </summary>
		public static string GetTimesheetIncludeList(IDataContext dataContext)
		{
			var list = new List<string>();

			var calendarSettingsViewModel = CompositionCatalog.Current.GetExportedValue<CalendarSettingsViewModel>();
			if (calendarSettingsViewModel.FormattingProfiles != null)
			{
				foreach (var formattingProfile in calendarSettingsViewModel.FormattingProfiles)
				{
					try
					{
						// A profile whose expressions fail to analyse is skipped without notice.
						// Members gathered before the failure stay in the list.
						TimesheetCalendarViewModel.GetMemberAccesses(dataContext, formattingProfile.FormattingProfileConfiguration.CaptionExpression, list);
						TimesheetCalendarViewModel.GetMemberAccesses(dataContext, formattingProfile.FormattingProfileConfiguration.FooterExpression, list);
						TimesheetCalendarViewModel.GetMemberAccesses(dataContext, formattingProfile.FormattingProfileConfiguration.BackgroundExpression, list);
						TimesheetCalendarViewModel.GetMemberAccesses(dataContext, formattingProfile.FormattingProfileConfiguration.KeyFigureExpression, list);
					}
					catch (Exception)
					{
					}
				}
			}

			// Unlike the profile expressions, a failing read-only expression is fatal. It shows a
			// dialog and rethrows, and LoadTimesheets catches that and aborts the load.
			var readOnlyExpression = dataContext.Model.Entities["APP_Timesheet"].ReadOnlyExpression;
			try
			{
				// Throws KeyNotFound-style errors only through the indexer above; here any
				// exception from analysing the expression is turned into a user-visible message.
				TimesheetCalendarViewModel.GetMemberAccesses(dataContext, readOnlyExpression, list);
			}
			catch (Exception)
			{
				var message = $"The read-only expression '{readOnlyExpression}' could not be compiled. The timesheet entries have not been loaded.";
				ErrorDialog.ShowErrorMessage("Error in Read-Only Expression", message);
				throw new Exception(message);
			}

			// Adds each relation only once. The explicit Contains check prevents the same Include
			// from appearing twice when an expression already referenced it.
			foreach (var relation in dataContext.Model.Entities["APP_Timesheet"].Relations)
			{
				if (!list.Contains(relation.Name))
				{
					list.Add(relation.Name);
				}
			}

			// String concatenation in a loop; the result has one clause per list entry, in list
			// order.
			var include = string.Empty;
			foreach (var entityName in list)
			{
				include += string.Format(".Include(\"{0}\")", entityName);
			}

			return include;
		}

		/// <summary>
		/// Replaces the whole list and notifies both derived views and every Day cell. Unlike
		/// NotifyTimesheetUpdates, it does not recompute the key figures.
		/// </summary>
		public void SetTimesheets(List<TimesheetContainer> timesheets)
		{
			this.Timesheets = timesheets;
			this.OnPropertyChanged("Timesheets");
			this.OnPropertyChanged("TimesheetsTime");
			this.OnPropertyChanged("TimesheetsDuration");

			// ToList is needed because ICollection has no ForEach.
			this.Days.ToList().ForEach(d => d.NotifyPropertyChanged("TimesheetsDay"));
		}

		/// <summary>
		/// Lazy filter, so it reflects the list's current contents each time it is enumerated. Null
		/// while nothing is loaded.
		/// </summary>
		public IEnumerable<TimesheetContainer> TimesheetsDuration
		{
			get
			{
				if (this.Timesheets == null)
				{
					return null;
				}
				else
				{
					// Only an explicit true counts as a duration timesheet.
					return this.Timesheets.Where(t => (bool?)t.Timesheet.GetMember("APP_IsDurationTimesheet") == true);
				}
			}
		}

		public IEnumerable<TimesheetContainer> TimesheetsTime
		{
			get
			{
				if (this.Timesheets == null)
				{
					return null;
				}
				else
				{
					// The complement of TimesheetsDuration: null and false both land here, so each
					// timesheet appears in exactly one of the two views.
					return this.Timesheets.Where(t => (bool?)t.Timesheet.GetMember("APP_IsDurationTimesheet") != true);
				}
			}
		}

		/// <summary>
		/// Publicly settable, unlike the hour properties below, but recalculated and overwritten on
		/// every UpdateTimesheetEntryKeyFigures run.
		/// </summary>
		public decimal TimesheetEntriesDay
		{
			get
			{
				return this.timesheetEntriesDay;
			}
			set
			{
				this.timesheetEntriesDay = value;
				this.OnPropertyChanged("TimesheetEntriesDay");
			}
		}

		public decimal TimesheetEntriesWeek
		{
			get
			{
				return this.timesheetEntriesWeek;
			}
			set
			{
				this.timesheetEntriesWeek = value;
				this.OnPropertyChanged("TimesheetEntriesWeek");
			}
		}

		public decimal TimesheetEntriesMonth
		{
			get
			{
				return this.timesheetEntriesMonth;
			}
			set
			{
				this.timesheetEntriesMonth = value;
				this.OnPropertyChanged("TimesheetEntriesMonth");
			}
		}

		/// <summary>
		/// Planned hours for the selected day only.
		/// </summary>
		public decimal HoursPerDay
		{
			get
			{
				return this.hoursPerDay;
			}
			private set
			{
				this.hoursPerDay = value;
				this.OnPropertyChanged("HoursPerDay");
			}
		}

		public decimal HoursPerWeek
		{
			get
			{
				return this.hoursPerWeek;
			}
			private set
			{
				this.hoursPerWeek = value;
				this.OnPropertyChanged("HoursPerWeek");
			}
		}

		public decimal HoursPerMonth
		{
			get
			{
				return this.hoursPerMonth;
			}
			private set
			{
				this.hoursPerMonth = value;
				this.OnPropertyChanged("HoursPerMonth");
			}
		}

		/// <summary>
		/// Milestone values also serve as the key-figure base when a profile uses planned hours,
		/// one per view mode.
		/// </summary>
		public decimal MilestoneHoursPerDay
		{
			get
			{
				return this.milestoneHoursPerDay;
			}
			private set
			{
				this.milestoneHoursPerDay = value;
				this.OnPropertyChanged("MilestoneHoursPerDay");
			}
		}

		public decimal MilestoneHoursPerWeek
		{
			get
			{
				return this.milestoneHoursPerWeek;
			}
			private set
			{
				this.milestoneHoursPerWeek = value;
				this.OnPropertyChanged("MilestoneHoursPerWeek");
			}
		}

		public decimal MilestoneHoursPerMonth
		{
			get
			{
				return this.milestoneHoursPerMonth;
			}
			private set
			{
				this.milestoneHoursPerMonth = value;
				this.OnPropertyChanged("MilestoneHoursPerMonth");
			}
		}

		/// <summary>
		/// Derived values; the setter only stores the difference computed in
		/// UpdateTimesheetEntryKeyFigures.
		/// </summary>
		public decimal DeviationHoursPerDay
		{
			get
			{
				return this.deviationHoursPerDay;
			}
			private set
			{
				this.deviationHoursPerDay = value;
				this.OnPropertyChanged("DeviationHoursPerDay");
			}
		}

		public decimal DeviationHoursPerWeek
		{
			get
			{
				return this.deviationHoursPerWeek;
			}
			private set
			{
				this.deviationHoursPerWeek = value;
				this.OnPropertyChanged("DeviationHoursPerWeek");
			}
		}

		public decimal DeviationHoursPerMonth
		{
			get
			{
				return this.deviationHoursPerMonth;
			}
			private set
			{
				this.deviationHoursPerMonth = value;
				this.OnPropertyChanged("DeviationHoursPerMonth");
			}
		}

		/// <summary>
		/// Returns the month itself, so bindings can go through one property.
		/// UpdateTimesheetEntryKeyFigures raises a change for it so those bindings re-read every
		/// figure at once.
		/// </summary>
		public Month WorkingHours
		{
			get
			{
				return this;
			}
		}
		 
		#endregion ActualData

		/// <summary>
		/// Set once in the constructor and used by nearly every method; Release and LoadSignals
		/// rely on it being non-null.
		/// </summary>
		public TimesheetCalendarViewModel TimesheetCalendarViewModel
		{
			get
			{
				return this.timesheetCalendarViewModel;
			}
			private set
			{
				this.timesheetCalendarViewModel = value;
				this.OnPropertyChanged("TimesheetCalendarViewModel");
			}
		}

		#region FormattingProfile

		public void ReloadTimesheets()
		{
			this.ReloadTimesheets(null);
		}

		public void ReloadTimesheets(DateTime[] days)
		{
			this.ReloadTimesheets(days, false);
		}

		public void ReloadTimesheets(bool skipOutlookCalendarItems)
		{
			this.ReloadTimesheets(null, skipOutlookCalendarItems);
		}

		public void ReloadTimesheets(DateTime[] days, bool skipOutlookCalendarItems)
		{
			this.ReloadTimesheets(days, skipOutlookCalendarItems, false, null);
		}
        
        /// <summary>
        /// Main reload entry point; all the shorter overloads end here. Days limits work to those
        /// dates, skipTimesheets keeps the current list and only re-notifies, and entityObject
        /// restricts the query to that one timesheet.
        /// </summary>
        public void ReloadTimesheets(DateTime[] days, bool skipOutlookCalendarItems, bool skipTimesheets, EntityObject entityObject)
		{
			// Unless templates are meant to be reused, any reload drops the chosen template.
			if (!this.TimesheetCalendarViewModel.ReuseTimesheetTemplate)
			{
				this.TimesheetCalendarViewModel.SelectedTemplateEntityObject = null;
			}

			// Null days means the whole grid. Otherwise only the listed dates are reloaded, and
			// they must be midnight values to match the cell BeginTime.
			if (days == null)
			{
				if (!skipTimesheets)
				{
                    LoadTimesheets(null, true, entityObject);
                }
				else
				{
					this.NotifyTimesheetUpdates(null);
				}

				// The duration cache is cleared before signals are requested again, so the new
				// signal results are not combined with durations cached from the old timesheets.
				this.TimesheetCalendarViewModel.ProcessingManager?.TimesheetDurationCache.Invalidate();
				this.LoadSignals(skipOutlookCalendarItems);
			}
			else
			{
				if (!skipTimesheets)
				{
					this.LoadTimesheets(days, true, entityObject);
				}
				else
				{
					this.NotifyTimesheetUpdates(days);
				}

				this.TimesheetCalendarViewModel.ProcessingManager?.TimesheetDurationCache.Invalidate();
				this.LoadSignals(days, skipOutlookCalendarItems);
			}

			// When timesheets are skipped, no load completion will reload the templates, so they
			// are reloaded here. A non-skipping call reloads them after the query finishes,
			// because it passes true to LoadTimesheets.
			if (skipTimesheets)
			{
				this.TimesheetCalendarViewModel.LoadTemplateTimesheets(false, false);
			}
		}

		/// <summary>
		/// All four shorter overloads cover the full grid and differ only in the day filter and the
		/// Outlook flag.
		/// </summary>
		public void LoadSignals()
		{
			this.LoadSignals(this.firstDayInCalendar, this.lastDayInCalendar, null, false);
		}

		public void LoadSignals(bool skipOutlookCalendarItems)
		{
			this.LoadSignals(this.firstDayInCalendar, this.lastDayInCalendar, null, skipOutlookCalendarItems);
		}

		public void LoadSignals(DateTime[] days)
		{
			this.LoadSignals(this.firstDayInCalendar, this.lastDayInCalendar, days, false);
		}

		public void LoadSignals(DateTime[] days, bool skipOutlookCalendarItems)
		{
			this.LoadSignals(this.firstDayInCalendar, this.lastDayInCalendar, days, skipOutlookCalendarItems);
		}

		/// <summary>
		/// Builds one batched request for the given range: one track request per day for the
		/// selected device, plus one per day for each visible device. Nothing happens without a
		/// selected device and a processing manager.
		/// </summary>
		public void LoadSignals(DateTime startDate, DateTime endDate, DateTime[] days, bool skipOutlookCalendarItems)
		{
			if (this.TimesheetCalendarViewModel.SelectedDevice != null && this.TimesheetCalendarViewModel.ProcessingManager != null)
			{
				// The token source lives on the view model and is shared by all months. Starting a
				// load therefore cancels any signal load still running, including one from another
				// month.
				if (this.TimesheetCalendarViewModel.SignalCancellationToken != null)
				{
					this.TimesheetCalendarViewModel.SignalCancellationToken.Cancel();
				}

				// Every request in this batch carries the new token, so a later call can cancel
				// them together.
				this.TimesheetCalendarViewModel.SignalCancellationToken = new CancellationTokenSource();
				var trackRequests = new List<SignalTrackRequest>();

                Priority priority;

                var selectedDeviceGuid = this.TimesheetCalendarViewModel.SelectedDevice.ObjectUuid;
                // Deferred query: HiddenDevices is read each time allDevices is enumerated, that
                // is, in the inner loop for every day and again in ToArray below.
                var allDevices = this.TimesheetCalendarViewModel.Devices.Select(d => d.ObjectUuid);
                if (this.TimesheetCalendarViewModel.ApplicationSettings.HiddenDevices != null)
                {
                    allDevices = allDevices.Where(d => !this.TimesheetCalendarViewModel.ApplicationSettings.HiddenDevices.Contains(d));
                }

                // Iterates inclusive dates by whole days from startDate. When days is given, only
                // exact DateTime matches are processed.
                for (var day = startDate; day <= endDate; day = day.AddDays(1))
                {
                    if (days == null || days.Contains(day))
                    {
                        // Clears previously loaded device signals of the day before requesting new
                        // ones, so stale data is not shown while the request runs. Single throws
                        // if the date has no cell.
                        this.Days.Single(d => d.BeginTime == day).DeviceGroups.ToList().ForEach(d =>
                        {
                            d.Value.SignalGroups.ToList().ForEach(s => s.Value.Signals = null);
                        });
                        // The range runs from midnight up to the last tick before the next
                        // midnight, so the next day is not included.
                        var duration = new MultiDuration(day, day.AddDays(1).AddTicks(-1));

                        // Priority follows the selection. With Wednesday the 10th selected, the
                        // 10th is High, other days with the same Monday-based week number are
                        // Normal, and all others, such as the 20th, are Low.
                        if (day == this.SelectedDay)
                        {
                            priority = Priority.High;
                        }
                        else if (day.WeekNumber(DayOfWeek.Monday) == this.SelectedDay.WeekNumber(DayOfWeek.Monday))
                        {
                            priority = Priority.Normal;
                        }
                        else
                        {
                            priority = Priority.Low;
                        }

                        // A for-loop variable is one variable shared by all iterations. The
                        // callback therefore captures this per-iteration copy; otherwise every
                        // callback would see the final value of day.
                        var signalDay = new DateTime(day.Ticks);
                        var request = new SignalTrackRequest(
                            this.GetSignalNamesAllDevices(skipOutlookCalendarItems),
                            duration,
                            selectedDeviceGuid,
                            priority,
                            this.TimesheetCalendarViewModel.SignalCancellationToken.Token, (name, signals) =>
                            {
                                // Assigns results directly without going through the dispatcher,
                                // unlike the per-device callback below. A name without a matching
                                // signal group is only logged.
                                var calendarDay = this.Days.Single(d => d.BeginTime == signalDay);
                                if (calendarDay.SignalGroups.ContainsKey(name))
                                {
                                    calendarDay.SignalGroups[name].Signals = signals.Select(s => new SignalContainer(s)).ToList();
                                }
                                else
                                {
                                    Logger.Write(LogLevel.Warning, "SignalGroup {0} was not found in calendarDay.SignalGroups.", name);
                                }
                            });

                        trackRequests.Add(request);

                        foreach (var currentDevice in allDevices)
                        {
                            // Per-iteration copies of day and device for the closure below, which
                            // runs later when the results arrive.
                            var signalDayPerDevice = new DateTime(day.Ticks);
                            var signalDevice = currentDevice;
                            request = new SignalTrackRequest(
                                Month.SignalNamesPerDevice,
                                duration,
                                signalDevice,
                                priority,
                                this.TimesheetCalendarViewModel.SignalCancellationToken.Token, (name, signals) =>
                                {
                                    // Results are applied through Dispatcher.BeginInvoke, so the
                                    // update of the Day cells is queued rather than run inside the
                                    // callback.
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            var calendarDay = this.Days.Single(d => d.BeginTime == signalDayPerDevice);
                                            // The device is looked up by uuid when the results
                                            // arrive. A device removed from the list in the
                                            // meantime is logged and ignored.
                                            var device = this.TimesheetCalendarViewModel.Devices.FirstOrDefault(d => d.ObjectUuid == signalDevice);
                                            if (device == null)
                                            {
                                                Logger.Write(LogLevel.Warning, "Device {0} was not found in this.TimesheetCalendarViewModel.Devices.", signalDevice);
                                                return;
                                            }
                                            // DeviceGroups is keyed by the device object. A day
                                            // without a group for that device only produces a
                                            // verbose log entry.
                                            if (calendarDay.DeviceGroups.ContainsKey(device))
                                            {
                                                if (calendarDay.DeviceGroups[device].SignalGroups.ContainsKey(name))
                                                {
                                                    calendarDay.DeviceGroups[device].SignalGroups[name].Signals = signals.Select(s => new SignalContainer(s)).ToList();
                                                }
                                                else
                                                {
                                                    Logger.Write(LogLevel.Warning, "SignalGroups {0} was not found in calendarDay.DeviceGroups[currentDevice].SignalGroups.", device.ObjectUuid);
                                                }
                                            }
                                            else
                                            {
                                                Logger.Write(LogLevel.Verbose, "Device {0} was not found in calendarDay.DeviceGroups.", device.ObjectUuid);
                                            }
                                        }));
                                });
                            trackRequests.Add(request);
                        }
                    }
                }

                // Everything goes to the processing manager as one request, with no detail or
                // lookup requests and with the visible device uuids.
                var processingRequest = new ProcessingRequest(
                    trackRequests.ToArray(),
                    new SignalDetailRequest[] { },
                    new SignalLookupRequest[] { },
                    allDevices.ToArray(), ProcessingConfigurationProvider.GetConfiguration());

                this.TimesheetCalendarViewModel.ProcessingManager.Request(processingRequest);
            }
        }

		#endregion FormattingProfile

		#endregion Properties

		#region Methods

		/// <summary>
		/// Whole-grid load without reloading templates and without restricting it to one timesheet.
		/// </summary>
		internal void LoadTimesheets()
		{
			this.LoadTimesheets(null, false, null);
		}

		/// <summary>
		/// Called after every load completes. It only computes when timesheets and the four
		/// planning collections it uses are present and the month is not busy, so whichever load
		/// finishes last triggers the real calculation. CompensatoryTime is not part of the check.
		/// </summary>
		internal void UpdateTimesheetEntryKeyFigures()
		{
			if (this.Timesheets != null &&
				this.LegalHolidays != null &&
				this.Vacations != null &&
				this.SickLeaves != null &&
				this.WeeklyHoursOfWork != null &&
				!this.IsBusy)
			{
				// Groups time-based timesheets by the date of their BeginTime, giving midnight
				// keys that are compared against dates below.
				var timesheetsTimeGroupedByDay = this.TimesheetsTime.Select(t => t.Timesheet).GroupBy(t => ((DateTime)t.GetMember("BeginTime", true)).Date).ToDictionary(t => t.Key);
				var includeDurationTimesheetsInHoursOfWork = (bool)this.dataContextConnection.DataContext.Environment.GlobalSettings.GetMember("APP_IncludeDurationTimesheetsInHoursOfWork");
				// Duration timesheets count towards actual hours only when the global setting is
				// on. Otherwise an empty dictionary is used and null is passed in their place.
				var timesheetsDurationGroupedByDay = includeDurationTimesheetsInHoursOfWork ? this.TimesheetsDuration.Select(t => t.Timesheet).GroupBy(t => ((DateTime)t.GetMember("BeginTime", true)).Date).ToDictionary(t => t.Key) : new Dictionary<DateTime, IGrouping<DateTime, EntityObject>>();

				// Selects the selected day by exact key equality. This works because SelectedDay
				// is a cell's midnight BeginTime.
				this.TimesheetEntriesDay = WorkingTime.GetActualHoursOfWorkSingleUser(
					timesheetsTimeGroupedByDay.Where(t => t.Key == this.SelectedDay).SelectMany(t => t.Value).ToArray(),
					includeDurationTimesheetsInHoursOfWork ? timesheetsDurationGroupedByDay.Where(t => t.Key == this.SelectedDay).SelectMany(t => t.Value).ToArray() : null,
					this.SelectedDay, this.SelectedDay, true);

				// The week runs from FirstDayOfWeek() for seven days, with the upper bound
				// exclusive, while the hours call receives FirstDayOfWeek() through
				// LastDayOfWeek().
				this.TimesheetEntriesWeek = WorkingTime.GetActualHoursOfWorkSingleUser(
					timesheetsTimeGroupedByDay.Where(t => t.Key >= this.SelectedDay.FirstDayOfWeek() && t.Key < this.SelectedDay.FirstDayOfWeek().AddDays(7)).SelectMany(t => t.Value).ToArray(),
					includeDurationTimesheetsInHoursOfWork ? timesheetsDurationGroupedByDay.Where(t => t.Key >= this.SelectedDay.FirstDayOfWeek() && t.Key < this.SelectedDay.FirstDayOfWeek().AddDays(7)).SelectMany(t => t.Value).ToArray() : null,
					this.SelectedDay.FirstDayOfWeek(), this.SelectedDay.LastDayOfWeek(), true);

				// Covers only the calendar month, not the neighbouring days shown in the grid,
				// even though timesheets for those days are loaded too.
				this.TimesheetEntriesMonth = WorkingTime.GetActualHoursOfWorkSingleUser(
					timesheetsTimeGroupedByDay.Where(t => t.Key >= this.BeginTime.FirstDayOfMonth() && t.Key < this.BeginTime.FirstDayOfMonth().AddMonths(1)).SelectMany(t => t.Value).ToArray(),
					includeDurationTimesheetsInHoursOfWork ? timesheetsDurationGroupedByDay.Where(t => t.Key >= this.BeginTime.FirstDayOfMonth() && t.Key < this.BeginTime.FirstDayOfMonth().AddMonths(1)).SelectMany(t => t.Value).ToArray() : null,
					this.BeginTime.FirstDayOfMonth(), this.BeginTime.LastDayOfMonth(), true);

				// Planned hours for the full period, including future days.
				this.HoursPerDay = WorkingTime.GetPlannedHoursOfWorkSingleUser(
					this.User, this.LegalHolidays, this.Vacations, this.SickLeaves, this.WeeklyHoursOfWork, this.SelectedDay, this.SelectedDay, false).Hours;

				this.HoursPerWeek = WorkingTime.GetPlannedHoursOfWorkSingleUser(
					this.User, this.LegalHolidays, this.Vacations, this.SickLeaves, this.WeeklyHoursOfWork, this.SelectedDay.FirstDayOfWeek(), this.SelectedDay.LastDayOfWeek(), false).Hours;

				this.HoursPerMonth = WorkingTime.GetPlannedHoursOfWorkSingleUser(
					this.User, this.LegalHolidays, this.Vacations, this.SickLeaves, this.WeeklyHoursOfWork, this.BeginTime.FirstDayOfMonth(), this.BeginTime.LastDayOfMonth(), false).Hours;

				// The end is clipped to today. With the week of Monday the 8th to Sunday the 14th
				// selected and today being Thursday the 11th, the week milestone covers the 8th to
				// the 11th.
				this.MilestoneHoursPerDay = WorkingTime.GetPlannedHoursOfWorkSingleUser(
					this.User, this.LegalHolidays, this.Vacations, this.SickLeaves, this.WeeklyHoursOfWork, this.SelectedDay, this.SelectedDay <= DateTime.Today ? this.SelectedDay : DateTime.Today, false).Hours;

				this.MilestoneHoursPerWeek = WorkingTime.GetPlannedHoursOfWorkSingleUser(
					this.User, this.LegalHolidays, this.Vacations, this.SickLeaves, this.WeeklyHoursOfWork, this.SelectedDay.FirstDayOfWeek(), this.SelectedDay.LastDayOfWeek() <= DateTime.Today ? this.SelectedDay.LastDayOfWeek() : DateTime.Today, false).Hours;

				this.MilestoneHoursPerMonth = WorkingTime.GetPlannedHoursOfWorkSingleUser(
					this.User, this.LegalHolidays, this.Vacations, this.SickLeaves, this.WeeklyHoursOfWork, this.BeginTime, this.BeginTime.LastDayOfMonth() <= DateTime.Today ? this.BeginTime.LastDayOfMonth() : DateTime.Today, false).Hours;

				// For example, 30 booked hours against a milestone of 32 give a weekly deviation
				// of -2.
				this.DeviationHoursPerDay = this.TimesheetEntriesDay - this.MilestoneHoursPerDay;
				this.DeviationHoursPerWeek = this.TimesheetEntriesWeek - this.MilestoneHoursPerWeek;
				this.DeviationHoursPerMonth = this.TimesheetEntriesMonth - this.MilestoneHoursPerMonth;

				// The legend is recomputed after the milestone values are set, because profiles
				// that use planned hours as base read them.
				this.UpdateKeyFigureValuesOfFormattingProfile();

				// One notification through the self-returning WorkingHours property refreshes
				// everything bound through it.
				this.OnPropertyChanged("WorkingHours");
			}
		}

		/// <summary>
		/// Recomputes, for each visible profile, the legend entries produced by its background
		/// expression and the summed key figure of each entry. It also computes each entry's share
		/// of a base value: either the sum of all key figures or the milestone hours of the current
		/// view mode.
		/// </summary>
		internal void UpdateKeyFigureValuesOfFormattingProfile()
		{
			var calendarSettingsViewModel = CompositionCatalog.Current.GetExportedValue<CalendarSettingsViewModel>();
			if (calendarSettingsViewModel.FormattingProfiles != null)
			{
				// Only visible profiles are processed, although the null check is made on the full
				// FormattingProfiles list.
				foreach (var formattingProfile in calendarSettingsViewModel.VisibleFormattingProfiles)
				{
					if (formattingProfile != null)
					{
						// Clears the error from the previous run, and zeroes every loaded legend
						// entry, so the sums below start fresh. Entries found in earlier runs keep
						// their brushes.
						formattingProfile.Error = null;

						// Needs BackgroundExpression and loaded timesheets. Without them the
						// profile keeps its zeroed figures and its previous visible list.
						formattingProfile.FormattingProfileConfiguration.LoadedBackgroundValues.ToList().ForEach(b =>
							{
								b.KeyFigureValue = 0;
								b.KeyFigureValueInPercent = 0;
								b.HasValue = false;
							});

						formattingProfile.FormattingProfileConfiguration.KeyFigureBaseValue = 0;

						if (!string.IsNullOrEmpty(formattingProfile.FormattingProfileConfiguration.BackgroundExpression) && this.Timesheets != null)
						{       
							try
							{
								var visibleBackgroundValuesTemp = new List<FormattingPropertyValue>();
								IEnumerable<TimesheetContainer> keyFigureTimesheets = null;
								// Chooses which timesheets count towards key figures. Day uses the
								// view model's selected day, Month uses this month's BeginTime to
								// EndTime, and any other mode uses the selected day's week, all
								// compared by date with inclusive bounds.
								if (this.TimesheetCalendarViewModel.ApplicationSettings.FormattingProfilesSettings.FormattingProfileViewMode == CalendarViewMode.Day)
								{
									// Materialised with ToArray, so the Contains check below scans
									// a fixed array instead of re-running the date filter for each
									// timesheet.
									keyFigureTimesheets = this.Timesheets.Where(t => ((DateTime)t.Timesheet.GetMember("APP_BeginTime", true)).Date == this.TimesheetCalendarViewModel.SelectedDay.Date).ToArray();
								}
								else if (this.TimesheetCalendarViewModel.ApplicationSettings.FormattingProfilesSettings.FormattingProfileViewMode == CalendarViewMode.Month)
								{
									keyFigureTimesheets = this.Timesheets.Where(t => ((DateTime)t.Timesheet.GetMember("APP_BeginTime", true)).Date >= this.BeginTime.Date && ((DateTime)t.Timesheet.GetMember("APP_BeginTime", true)).Date <= this.EndTime.Date).ToArray();
								}
								else
								{
									keyFigureTimesheets = this.Timesheets.Where(t => ((DateTime)t.Timesheet.GetMember("APP_BeginTime", true)).Date >= this.TimesheetCalendarViewModel.SelectedDay.FirstDayOfWeek() && ((DateTime)t.Timesheet.GetMember("APP_BeginTime", true)).Date <= this.TimesheetCalendarViewModel.SelectedDay.LastDayOfWeek()).ToArray();
								}

								// Every loaded timesheet of the grid adds its legend entry, but
								// only those in keyFigureTimesheets add to the key figure. A value
								// that appears only outside the period is therefore listed with
								// HasValue false.
								foreach (var timesheet in this.Timesheets)
								{
									var possibleBackgroundValue = timesheet.Timesheet.Evaluate<Object>(formattingProfile.FormattingProfileConfiguration.BackgroundExpression,
																									 this.TimesheetCalendarViewModel.SelectedDataContextConnection.DataContext.Environment);
									if (possibleBackgroundValue != null)
									{
										var backgroundValue = possibleBackgroundValue.ToString();
										
										if (!string.IsNullOrEmpty(backgroundValue))
										{
											var formattingBackground = SetBackgroundColorForFormattingProfile(calendarSettingsViewModel,
																									 formattingProfile,
																									 backgroundValue,
																									 visibleBackgroundValuesTemp);

											// Key figures are summed per legend entry, so all
											// timesheets that evaluate to the same caption add to
											// one value.
											if (!string.IsNullOrEmpty(formattingProfile.FormattingProfileConfiguration.KeyFigureExpression))
											{
												if (keyFigureTimesheets.Contains(timesheet))
												{
													var keyFigureValue = timesheet.Timesheet.Evaluate<decimal>(formattingProfile.FormattingProfileConfiguration.KeyFigureExpression,
																													 this.TimesheetCalendarViewModel.SelectedDataContextConnection.DataContext.Environment);
													formattingBackground.KeyFigureValue += keyFigureValue;
													formattingBackground.HasValue = true;
													if (!formattingProfile.FormattingProfileConfiguration.UsePlannedHoursOfWorkAsBaseForKeyFigure)
													{
														// Without planned hours as base, the base is the
														// total of all key figures. The percentages of the
														// entries then add up to 1.
														formattingProfile.FormattingProfileConfiguration.KeyFigureBaseValue += keyFigureValue;
													}
												}
											}
										}
									}
								}

                                // the backgrounds of the template timesheets are shown for the selected profile as well
                                if (formattingProfile == calendarSettingsViewModel.SelectedFormattingProfile)
                                {
                                    // Template timesheets only add legend entries and colours;
                                    // they never contribute key figures.
                                    foreach (var templateQuery in calendarSettingsViewModel.TimesheetCalendarViewModel.TemplateQueries)
                                    {
                                        foreach (var templateTimesheet in templateQuery.TemplateObjects.Select(t => t.EntityObject.Timesheet))
                                        {
                                            var possibleTemplateBackgroundValue = templateTimesheet.Evaluate<Object>(formattingProfile.FormattingProfileConfiguration.BackgroundExpression,
                                                                                                             this.TimesheetCalendarViewModel.SelectedDataContextConnection.DataContext.Environment);
                                            if (possibleTemplateBackgroundValue != null)
                                            {
                                                var templateBackgroundValue = possibleTemplateBackgroundValue.ToString();

                                                if (!string.IsNullOrEmpty(templateBackgroundValue))
                                                {
                                                    SetBackgroundColorForFormattingProfile(calendarSettingsViewModel,
                                                                                     formattingProfile,
                                                                                     templateBackgroundValue,
                                                                                     visibleBackgroundValuesTemp);
                                                }
                                            }
                                        }
                                    }
                                }

								// The base is replaced by the milestone hours of the current view
								// mode, overwriting the zero set above.
								if (formattingProfile.FormattingProfileConfiguration.UsePlannedHoursOfWorkAsBaseForKeyFigure)
								{
									if (this.TimesheetCalendarViewModel.ApplicationSettings.FormattingProfilesSettings.FormattingProfileViewMode == CalendarViewMode.Day)
									{
										formattingProfile.FormattingProfileConfiguration.KeyFigureBaseValue = this.MilestoneHoursPerDay;
									}
									else if (this.TimesheetCalendarViewModel.ApplicationSettings.FormattingProfilesSettings.FormattingProfileViewMode == CalendarViewMode.Month)
									{
										formattingProfile.FormattingProfileConfiguration.KeyFigureBaseValue = this.MilestoneHoursPerMonth;
									}
									else
									{
										formattingProfile.FormattingProfileConfiguration.KeyFigureBaseValue = this.MilestoneHoursPerWeek;
									}
								}

								// Shares are ratios, not percentages. A key figure of 6 against a
								// base of 24 gives 0.25. A zero base gives 0 instead of a decimal
								// division by zero.
								foreach (var background in formattingProfile.FormattingProfileConfiguration.BackgroundValues)
								{
									if (formattingProfile.FormattingProfileConfiguration.KeyFigureBaseValue == 0)
									{
										background.KeyFigureValueInPercent = 0;
									}
									else
									{
										background.KeyFigureValueInPercent = background.KeyFigureValue / formattingProfile.FormattingProfileConfiguration.KeyFigureBaseValue;
									}
								}

								// Visible entries created in this run may be missing from
								// BackgroundValues, so they are processed separately.
								foreach (var background in visibleBackgroundValuesTemp)
								{
									if (formattingProfile.FormattingProfileConfiguration.KeyFigureBaseValue == 0)
									{
										background.KeyFigureValueInPercent = 0;
									}
									else
									{
										background.KeyFigureValueInPercent = background.KeyFigureValue / formattingProfile.FormattingProfileConfiguration.KeyFigureBaseValue;
									}
								}

								// The visible list is only cleared after every evaluation has
								// succeeded. When an expression throws, the previous visible list
								// remains on screen.
								formattingProfile.FormattingProfileConfiguration.VisibleBackgroundValues.Clear();
								IOrderedEnumerable<FormattingPropertyValue> orderedVisibleBackgroundValues = null;
								// With ordering by value, entries that have a key figure come
								// first, largest first, and ties are sorted by key. Otherwise the
								// list is sorted by key, then by HasValue and value.
								if (DaldaViaApplication.Current.ApplicationSettings.FormattingProfilesSettings.OrderByValue)
								{
									orderedVisibleBackgroundValues = visibleBackgroundValuesTemp.OrderByDescending(b => b.HasValue).ThenByDescending(b => b.KeyFigureValue).ThenBy(b => b.EvaluatedKey);
								}
								else
								{
									orderedVisibleBackgroundValues = visibleBackgroundValuesTemp.OrderBy(b => b.EvaluatedKey).ThenByDescending(b => b.HasValue).ThenByDescending(b => b.KeyFigureValue);
								}
								foreach (var background in orderedVisibleBackgroundValues)
								{
									formattingProfile.FormattingProfileConfiguration.VisibleBackgroundValues.Add(background);
								}
							}
							catch (Exception e)
							{
								// The message is stored on the profile so the view can show it.
								// The loop then continues with the next profile.
								formattingProfile.Error = e.Message;
								Logger.Write(LogLevel.Error, e);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Notifies both timesheet views and the affected Day cells (all cells when days is null),
		/// then recomputes the figures and the view model's selection duration.
		/// </summary>
		internal void NotifyTimesheetUpdates(DateTime[] days)
		{
			this.OnPropertyChanged("Timesheets");
			this.OnPropertyChanged("TimesheetsTime");
			this.OnPropertyChanged("TimesheetsDuration");
			// Days must be midnight values to match cell BeginTime.
			this.Days.Where(d => days == null || days.Contains(d.BeginTime)).ToList().ForEach(d => d.NotifyPropertyChanged("TimesheetsDay"));
			this.UpdateTimesheetEntryKeyFigures();
			this.TimesheetCalendarViewModel.UpdateSelectedItemsDuration();
		}

		#region Helpers

		/// <summary>
		/// Finds or creates the legend entry for a caption and records it in the visible list of
		/// this run. For the selected profile, it also gives uncoloured entries a colour. The
		/// returned entry is the object the caller adds key figures to.
		/// </summary>
		private static FormattingPropertyValue SetBackgroundColorForFormattingProfile(CalendarSettingsViewModel calendarSettingsViewModel, FormattingProfileContainer formattingProfile, String backgroundCaption, List<FormattingPropertyValue> visibleBackgroundValues)
		{
			// Entries found in earlier runs are reused, so an entry keeps its colour between
			// recalculations.
			var loadedBackground = formattingProfile.FormattingProfileConfiguration.LoadedBackgroundValues.FirstOrDefault(b => b.EvaluatedKey.ToString() == backgroundCaption);
			if (loadedBackground == null)
			{
				// Falls back to the configured values and adopts a match into the loaded list, so
				// later lookups find it in the first search.
				loadedBackground = formattingProfile.FormattingProfileConfiguration.BackgroundValues.FirstOrDefault(b => b.EvaluatedKey.ToString() == backgroundCaption);
				if (loadedBackground != null)
				{
					formattingProfile.FormattingProfileConfiguration.LoadedBackgroundValues.Add(loadedBackground);
				}
			}

			// Stays null for non-selected profiles, so those never get a colour assigned here.
			Color? color = null;
			if (formattingProfile == calendarSettingsViewModel.SelectedFormattingProfile)
			{
				// Only entries without a brush, or with the "OutlookBarBorder" placeholder brush
				// (compared by reference), get a colour; any other brush is kept.
				if (loadedBackground == null || loadedBackground.Brush == null || loadedBackground.Brush == ApplicationResources.FindResource("OutlookBarBorder"))
				{
					if (loadedBackground != null && loadedBackground.Value is Color)
					{
						color = (Color)loadedBackground.Value;
					}
					else if (loadedBackground != null && loadedBackground.Value is SolidColorBrush)
					{
						color = ((SolidColorBrush)loadedBackground.Value).Color;
					}
					else
					{
						// Cycles through resources Color1 to Color32 based on how many loaded
						// entries already have a real brush. With 3 coloured entries, (3 + 1) % 32
						// + 1 gives Color5; with 31, it wraps to Color1. Colours therefore depend
						// on the order in which captions first appear.
						color = ((SolidColorBrush)Application.Current.Resources["Color" + (((formattingProfile.FormattingProfileConfiguration.LoadedBackgroundValues.Where(b => b.Brush != null && b.Brush != ApplicationResources.FindResource("OutlookBarBorder")).Count() + 1) % 32) + 1)]).Color;
					}
				}
			}

			// A caption matching neither list becomes a new entry, possibly with a null colour,
			// and is added to both the loaded and the visible list.
			if (loadedBackground == null)
			{
				loadedBackground = new FormattingPropertyValue(backgroundCaption, color, null, null);
				formattingProfile.FormattingProfileConfiguration.LoadedBackgroundValues.Add(loadedBackground);
				visibleBackgroundValues.Add(loadedBackground);
			}
			else if (visibleBackgroundValues.FirstOrDefault(b => b.EvaluatedKey.ToString() == backgroundCaption) == null)
			{
				// A known entry is added to the visible list only once per run, however many
				// timesheets share the caption.
				visibleBackgroundValues.Add(loadedBackground);
			}

			// Assigning a brush replaces any placeholder brush.
			if (color.HasValue)
			{
				loadedBackground.Brush = new SolidColorBrush(color.Value);
			}

			// The same instance that is held in the loaded list, so the caller's changes to its
			// key figures show up there.
			return loadedBackground;
		}
        
		#endregion Helpers

		#region Loading

		/// <summary>
		/// Starts every load for the grid range without waiting for any of them. Each query
		/// registers a job on the view model, collects results in a local list and publishes the
		/// list through the dispatcher only when it completes.
		/// </summary>
		private void LoadData()
		{
			// Timesheets load first, but the loads run concurrently, so their completion order is
			// not fixed. That is why each completion recalculates through the guard in
			// UpdateTimesheetEntryKeyFigures.
			this.LoadTimesheets();
			this.TimesheetCalendarViewModel.AddJob(Resources.TimesheetCalendar_LoadLegalHolidaysJob);
			String hql = String.Empty;

			Guid? legalHolidayCalendarUuid = null;
			// A user without a calendar leaves the uuid null. The query then matches only holidays
			// that have no calendar.
			var legalHolidayCalendar = this.User.GetMember("LegalHolidayCalendar") as EntityObject;
			if (legalHolidayCalendar != null)
			{
				legalHolidayCalendarUuid = legalHolidayCalendar.ObjectUuid;
			}

            // get LegalHolidays
			{
            // Takes holidays dated within the grid, either from the user's calendar or, when both
            // sides have none, from no calendar.
            hql = @"From H In APP_LegalHoliday Where H.APP_LegalHolidayDate >= @BeginTime And H.APP_LegalHolidayDate <= @EndTime And ((H.APP_LegalHolidayCalendar = Null And @LegalHolidayCalendarUuid = Null) Or H.APP_LegalHolidayCalendar = @LegalHolidayCalendarUuid) Order By H.APP_LegalHolidayDate Select H";

		    var parameters = new List<QueryParameter>();
		    parameters.Add(new QueryParameter("@BeginTime", this.firstDayInCalendar));
		    parameters.Add(new QueryParameter("@EndTime", this.lastDayInCalendar));
		    parameters.Add(new QueryParameter("@LegalHolidayCalendarUuid", legalHolidayCalendarUuid));

		    // Filled by OnNext as items arrive, and only assigned to the property once the
		    // sequence completes, so bindings never see a partial list.
		    var legalHolidays = new List<EntityObject>();
			// process legalHolidays
			this.dataContextConnection.FullDataContext.SelectAsync(hql, parameters)
				.Subscribe(eo =>
					{
						legalHolidays.Add(eo);
					}, ex =>
					{
						// On error the job is removed and the collection stays null, which keeps
						// the key-figure calculation disabled for this month.
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadLegalHolidaysJob);
							ErrorDialog.ShowErrorMessage(ex);
							Logger.Write(LogLevel.Error, ex);
						}));
					}, () =>
					{
						// Publishing on the dispatcher lets the property change and the
						// recalculation run through the dispatcher queue.
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							this.LegalHolidays = legalHolidays;
							this.OnPropertyChanged("LegalHolidays");
							this.Days.ToList().ForEach(d => d.NotifyPropertyChanged("LegalHolidaysDay"));
							this.UpdateTimesheetEntryKeyFigures();

							this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadLegalHolidaysJob);
						}));
					});
			}

            // Vacations
            this.TimesheetCalendarViewModel.AddJob(Resources.TimesheetCalendar_LoadVacationsJob);
			// Matches any period that starts in the range, ends in the range, or spans the whole
			// range. A vacation from the day before the grid until the day after it qualifies
			// through the third branch.
			hql = @"From V In APP_Vacation Where V.APP_UserDetail.APP_UserDetailUuid = @UserDetailUuid And 
					(
						(V.APP_BeginTime >= @BeginTime And V.APP_BeginTime <= @EndTime) 
						Or (V.APP_EndTime >= @BeginTime And V.APP_EndTime <= @EndTime)
						Or (V.APP_BeginTime <= @BeginTime And V.APP_EndTime >= @EndTime)
					) Order By V.APP_BeginTime Select V";

		    var vacationParameters = new List<QueryParameter>();
		    vacationParameters.Add(new QueryParameter("@BeginTime", this.firstDayInCalendar));
		    vacationParameters.Add(new QueryParameter("@EndTime", this.lastDayInCalendar));
		    vacationParameters.Add(new QueryParameter("@UserDetailUuid", this.User.ObjectUuid));

			var vacations = new List<EntityObject>();
			// process vacations
			this.dataContextConnection.FullDataContext.SelectAsync(hql, vacationParameters)
				.Subscribe(eo =>
					{
						vacations.Add(eo);
					}, ex =>
					{
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadVacationsJob);
							ErrorDialog.ShowErrorMessage(ex);
							Logger.Write(LogLevel.Error, ex);
						}));
					}, () =>
					{
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							this.Vacations = vacations;
							this.OnPropertyChanged("Vacations");
							this.Days.ToList().ForEach(d => d.NotifyPropertyChanged("VacationsDay"));
							this.UpdateTimesheetEntryKeyFigures();

							this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadVacationsJob);
						}));
					});

			// Compensatory time is only loaded when the model defines the entity. Its completion
			// only notifies the cells and does not recalculate the figures.
			if (this.dataContextConnection.DataContext.Model.Entities.Contains("APP_CompensatoryTime"))
			{
				this.TimesheetCalendarViewModel.AddJob(Resources.TimesheetCalendar_LoadCompensatoryTimeJob);
				hql = @"From C In APP_CompensatoryTime Where C.APP_UserDetail.APP_UserDetailUuid = @UserDetailUuid And 
					(
						(C.APP_BeginTime >= @BeginTime And C.APP_BeginTime <= @EndTime) 
						Or (C.APP_EndTime >= @BeginTime And C.APP_EndTime <= @EndTime)
						Or (C.APP_BeginTime <= @BeginTime And C.APP_EndTime >= @EndTime)
					) Order By C.APP_BeginTime Select C";

			    var compensatoryTimeParameters = new List<QueryParameter>();
			    compensatoryTimeParameters.Add(new QueryParameter("@BeginTime", this.firstDayInCalendar));
			    compensatoryTimeParameters.Add(new QueryParameter("@EndTime", this.lastDayInCalendar));
			    compensatoryTimeParameters.Add(new QueryParameter("@UserDetailUuid", this.User.ObjectUuid));

				var compensatoryTime = new List<EntityObject>();
				// process compensatoryTime
				this.dataContextConnection.FullDataContext.SelectAsync(hql, compensatoryTimeParameters)
					.Subscribe(eo =>
						{
							compensatoryTime.Add(eo);
						}, ex =>
						{
							this.Dispatcher.BeginInvoke(new Action(() =>
							{
								this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadCompensatoryTimeJob);
								ErrorDialog.ShowErrorMessage(ex);
								Logger.Write(LogLevel.Error, ex);
							}));
						}, () =>
						{
							this.Dispatcher.BeginInvoke(new Action(() =>
							{
								this.CompensatoryTime = compensatoryTime;
								this.OnPropertyChanged("CompensatoryTime");
								this.Days.ToList().ForEach(d => d.NotifyPropertyChanged("CompensatoryTimeDay"));

								this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadCompensatoryTimeJob);
							}));
						});
			}

			this.TimesheetCalendarViewModel.AddJob(Resources.TimesheetCalendar_LoadSickLeavesJob);
			hql = @"From S In APP_SickLeave Where S.APP_UserDetail.APP_UserDetailUuid = @UserDetailUuid And 
					(
						(S.APP_BeginTime >= @BeginTime And S.APP_BeginTime <= @EndTime) 
						Or (S.APP_EndTime >= @BeginTime And S.APP_EndTime <= @EndTime)
						Or (S.APP_BeginTime <= @BeginTime And S.APP_EndTime >= @EndTime)
					) Order By S.APP_BeginTime Select S";
			
		    var sickLeaveParameters = new List<QueryParameter>();
		    sickLeaveParameters.Add(new QueryParameter("@BeginTime", this.firstDayInCalendar));
		    sickLeaveParameters.Add(new QueryParameter("@EndTime", this.lastDayInCalendar));
		    sickLeaveParameters.Add(new QueryParameter("@UserDetailUuid", this.User.ObjectUuid));

			var sickLeaves = new List<EntityObject>();
			// process sickLeaves
			this.dataContextConnection.FullDataContext.SelectAsync(hql, sickLeaveParameters)
				.Subscribe(eo =>
					{
						sickLeaves.Add(eo);
					}, ex =>
					{
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadSickLeavesJob);
							ErrorDialog.ShowErrorMessage(ex);
							Logger.Write(LogLevel.Error, ex);
						}));
					}, () =>
					{
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							this.SickLeaves = sickLeaves;
							this.OnPropertyChanged("SickLeaves");
							this.Days.ToList().ForEach(d => d.NotifyPropertyChanged("SickLeavesDay"));
							this.UpdateTimesheetEntryKeyFigures();

							this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadSickLeavesJob);
						}));
					});


			// Uses the same overlap test on ValidFrom and ValidUntil. Its completion recalculates
			// but does not notify the Day cells.
			this.TimesheetCalendarViewModel.AddJob(Resources.TimesheetCalendar_LoadWeeklyHoursOfWorkJob);
			hql = @"From W In APP_WeeklyHoursOfWork Where W.APP_UserDetail.APP_UserDetailUuid = @UserDetailUuid And 
					(
						(W.APP_ValidFrom >= @BeginTime And W.APP_ValidFrom <= @EndTime) 
						Or (W.APP_ValidUntil >= @BeginTime And W.APP_ValidUntil <= @EndTime)
						Or (W.APP_ValidFrom <= @BeginTime And W.APP_ValidUntil >= @EndTime)
					) Order By W.APP_ValidFrom Select W";

		    var weeklyHoursOfWorkParameters = new List<QueryParameter>();
		    weeklyHoursOfWorkParameters.Add(new QueryParameter("@BeginTime", this.firstDayInCalendar));
		    weeklyHoursOfWorkParameters.Add(new QueryParameter("@EndTime", this.lastDayInCalendar));
		    weeklyHoursOfWorkParameters.Add(new QueryParameter("@UserDetailUuid", this.User.ObjectUuid));

            var weeklyHoursOfWork = new List<EntityObject>();
			// process weeklyHoursOfWork
			this.dataContextConnection.FullDataContext.SelectAsync(hql, weeklyHoursOfWorkParameters)
				.Subscribe(eo =>
					{
						weeklyHoursOfWork.Add(eo);
					}, ex =>
					{
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadWeeklyHoursOfWorkJob);
							ErrorDialog.ShowErrorMessage(ex);
							Logger.Write(LogLevel.Error, ex);
						}));
					}, () =>
					{
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							this.WeeklyHoursOfWork = weeklyHoursOfWork;
							this.OnPropertyChanged("WeeklyHoursOfWork");
							this.UpdateTimesheetEntryKeyFigures();

							this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadWeeklyHoursOfWorkJob);
						}));
					});

			// Signals are requested after all queries have been started and do not depend on their
			// results.
			this.LoadSignals();

			// Runs right after the loads have started, without waiting for any of them.
			this.TimesheetCalendarViewModel.PrepareSelectTimesheetQuery();
		}
       
        /// <summary>
        /// Queries timesheets for the whole grid, for the listed days, or for the single given
        /// timesheet, and merges the result into Timesheets on the dispatcher. The days and entity
        /// paths edit the existing list, so a whole-grid load must have completed first.
        /// </summary>
        private void LoadTimesheets(DateTime[] days, bool reloadTemplateTimesheets, EntityObject entityObject)
		{
			// The include list depends on the formatting profiles. Until they are loaded nothing
			// is queried, and Timesheets keeps its current value.
			if (!this.TimesheetCalendarViewModel.FormattingProfilesLoaded)
			{
				return;
			}

			this.TimesheetCalendarViewModel.AddJob(Resources.TimesheetCalendar_LoadTimesheetsJob);

			var include = String.Empty;
			try
			{
				// On failure the job is removed and the load abandoned. For a broken read-only
				// expression the user has already seen the error dialog.
				include = Month.GetTimesheetIncludeList(this.TimesheetCalendarViewModel.SelectedDataContextConnection.DataContext);
			}
			catch
			{
				this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadTimesheetsJob);
				return;
			}

			// Default condition selects one timesheet by uuid. It is replaced below when no entity
			// is given.
			var condition = "Current.APP_TimesheetUuid = @Id";

			if (entityObject == null)
			{
				condition = "Current.APP_UserDetail.APP_UserDetailUuid = @UserDetailUuid And Current.APP_BeginTime >= @BeginTime And Current.APP_EndTime <= @EndTime";
			}

			// The include chain sits between the entity name and Where, as the query syntax
			// expects.
			var hql = String.Format("From Current In APP_Timesheet{0} Where {1} Select Current", include, condition);

			var parameters = new List<QueryParameter>();
			if (entityObject == null)
			{
				parameters.Add(new QueryParameter("@UserDetailUuid", this.User.ObjectUuid));
				// For days 3 and 5, the range runs from day 3 00:00 to day 6 00:00. Day 4 is
				// fetched as well but dropped by the merge below.
				parameters.Add(new QueryParameter("@BeginTime", days == null ? this.firstDayInCalendar : days.Min()));
				// One day is added so timesheets of the last day are included. Timesheets ending
				// after that cutoff are excluded by the EndTime condition.
				parameters.Add(new QueryParameter("@EndTime", (days == null ? this.lastDayInCalendar : days.Max()).AddDays(1)));
			}
			else
			{
				parameters.Add(new QueryParameter("@Id", entityObject.ObjectUuid));
			}

			var timesheets = new List<TimesheetContainer>();

			var daysToUpdate = days;

            dataContextConnection.FullDataContext.SelectAsync(hql, parameters)
				.ObserveOnDispatcher() // this ensures the completed method is on the main thread.
				.Subscribe(eo =>
					{
						timesheets.Add(new TimesheetContainer(eo));
					}, ex =>
					{
						this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadTimesheetsJob);
						ErrorDialog.ShowErrorMessage(ex);
						Logger.Write(LogLevel.Error, ex);
					}, () =>
					{
						// Sorting happens before merging. A full load replaces the list in this
						// order, while partial loads append their items at the end of the existing
						// list.
						timesheets = timesheets.OrderBy(t => t.BeginTime).ToList();

						if (entityObject != null)
						{
							// Replaces the old copy of the single timesheet and selects it. Since
							// Clear runs before each Add, only the last result stays selected.
							this.Timesheets.Where(t => t.Timesheet.ObjectUuid == entityObject.ObjectUuid).ToList().ForEach(t => this.Timesheets.Remove(t));
							timesheets.ToList().ForEach(t =>
								{
									this.TimesheetCalendarViewModel.SelectedTimesheets.Clear();
									this.TimesheetCalendarViewModel.SelectedTimesheets.Add(t.Timesheet.ObjectUuid);
								});
							timesheets.ToList().ForEach(t => this.Timesheets.Add(t));
						}
						else
						{
							// A full load replaces the list reference rather than its contents.
							if (days == null)
							{
								this.Timesheets = timesheets;
							}
							else
							{
								// Removes every timesheet starting on a listed date and adds only
								// the fetched ones starting on those dates. This discards extra
								// days that the min–max range brought in.
								this.Timesheets.Where(t => daysToUpdate.Contains(t.BeginTime.Date)).ToList().ForEach(t => this.Timesheets.Remove(t));
								timesheets.Where(t => daysToUpdate.Contains(t.BeginTime.Date)).ToList().ForEach(t => this.Timesheets.Add(t));
							}
						}

						// Same day filter as the query, so only the affected cells are notified.
						this.NotifyTimesheetUpdates(daysToUpdate);
						this.TimesheetCalendarViewModel.RemoveJob(Resources.TimesheetCalendar_LoadTimesheetsJob);

						if (reloadTemplateTimesheets)
						{
							this.TimesheetCalendarViewModel.LoadTemplateTimesheets(false, false);
						}

						// Set on every successful completion; errors skip it.
						this.TimesheetCalendarViewModel.TimesheetEntriesLoaded = true;
					});

		}

		#endregion Loading

		#endregion Methods
    }
}
