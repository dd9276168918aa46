/*
 * Backs the Outlook integration option page: the constructor copies the Outlook settings into
 * bindable properties, and Save writes them back, inverting the load flag into a skip flag. When
 * Outlook is usable, the constructor also starts a background enumeration of Outlook calendar
 * folders, whose results are added to AvailableCalendars on the dispatcher. On completion, the
 * calendars named in AdditionalCalendarsToLoad are marked selected and calendarsLoaded is set.
 * Only after that does Save rebuild that string from the selections, so a page saved before
 * loading finishes keeps the stored string unchanged.
 */
namespace DaldaVia.UI.Modules.TimesheetCalendar.Options
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Reactive.Concurrency;
    using System.ComponentModel.Composition;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Linq;
    using DaldaVia.Common;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Options;
    using DaldaVia.Windows.Controls;
    using Configuration = DaldaVia.UI.Common.Properties.Resources;
    using OutlookRaw = Microsoft.Office.Interop.Outlook;
    using Outlook = Microsoft.Office.Interop.Outlook.Application;

    /// <summary>
    /// Option page model for office integration settings
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OfficeIntegrationOptionsModel : OptionPageModel
    {
        private bool loadOutlookCalendarItems;
        /// <summary>
        /// Created once and never replaced, so bindings to AvailableCalendars keep the same
        /// instance; it is cleared before loading and filled from dispatcher callbacks.
        /// </summary>
        private ObservableCollection<Calendar> availableCalendars = new ObservableCollection<Calendar>();
        private bool loadPrivateOutlookCalendarItems;
        private bool expandOutlookRecurrences;
        private bool loadOutlookSenderData;
        /// <summary>
        /// Entries are separated by "||"; ExtractSelectedCalendars treats an entry containing '|'
        /// as group and name, and anything else as an entry ID.
        /// </summary>
        private string additionalCalendarsToLoad;
        private TimeSpan outlookPollingLimit;
        /// <summary>
        /// False until the load completion callback runs; while false, StoreSelectedCalendars
        /// leaves AdditionalCalendarsToLoad alone, and it stays false when Outlook isn't usable.
        /// </summary>
        private bool calendarsLoaded;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeIntegrationOptionsModel"/> class.
        /// </summary>
        public OfficeIntegrationOptionsModel()
        {
            // Choices offered for the polling limit, from zero to one hour; nothing here forces
            // the loaded setting to be one of them.
            this.OutlookPollingLimitDurations = new[]
                {
                    new TimeSpan(0, 0, 0),
                    new TimeSpan(0, 1, 0),
                    new TimeSpan(0, 2, 0),
                    new TimeSpan(0, 3, 0),
                    new TimeSpan(0, 4, 0),
                    new TimeSpan(0, 5, 0),
                    new TimeSpan(0, 10, 0),
                    new TimeSpan(0, 15, 0),
                    new TimeSpan(0, 30, 0),
                    new TimeSpan(0, 45, 0),
                    new TimeSpan(1, 0, 0),
                };

            // The stored setting is a skip flag, so it is inverted here and inverted back in Save.
            this.LoadOutlookCalendarItems = !DaldaViaApplication.Current.ApplicationSettings.SkipOutlookCalendarItems;
            this.LoadPrivateOutlookCalendarItems = DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.LoadPrivateOutlookCalendarItems;
            this.ExpandOutlookRecurrences = DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.ExpandOutlookRecurrences;
            // Read before loading starts, so the completion callback can restore selections from
            // it.
            this.AdditionalCalendarsToLoad = DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.AdditionalCalendarsToLoad;
            this.OutlookPollingLimit = DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.OutlookPollingLimit;
            this.LoadOutlookSenderData = DaldaViaApplication.Current.ApplicationSettings.LoadOutlookSenderData;

            // When Outlook isn't usable, no enumeration runs: AvailableCalendars stays empty and
            // Save keeps the calendar string as read here.
            if (MagicKeyHelper.IsOutlookUsable())
            {
                this.LoadOutlookCalendars();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether outlook calendar items should be utilized.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if outlook calendar items should be utilized; otherwise, <c>false</c>.
        /// </value>
        public bool LoadOutlookCalendarItems
        {
            get
            {
                return this.loadOutlookCalendarItems;
            }

            set
            {
                this.loadOutlookCalendarItems = value;
                this.OnPropertyChanged("LoadOutlookCalendarItems");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether outlook sender data should be utilized.
        /// </summary>
        /// <value>
        /// <c>true</c> if outlook sender data should be utilized; otherwise, <c>false</c>.
        /// </value>
        public bool LoadOutlookSenderData
        {
            get
            {
                return this.loadOutlookSenderData;
            }

            set
            {
                this.loadOutlookSenderData = value;
                this.OnPropertyChanged("LoadOutlookSenderData");
            }
        }

        public string AdditionalCalendarsToLoad
        {
            get
            {
                return this.additionalCalendarsToLoad;
            }

            set
            {
                // Skips the notification when the value is unchanged, for example when
                // StoreSelectedCalendars rebuilds the same string.
                if (this.additionalCalendarsToLoad != value)
                {
                    this.additionalCalendarsToLoad = value;
                    this.OnPropertyChanged("AdditionalCalendarsToLoad");
                }
            }
        }

        /// <summary>
        /// Gets or sets outlook polling limit.
        /// </summary>
        /// <value>
        /// The outlook polling limit.
        /// </value>
        public TimeSpan OutlookPollingLimit
        {
            get
            {
                return this.outlookPollingLimit;
            }

            set
            {
                if (this.outlookPollingLimit != value)
                {
                    this.outlookPollingLimit = value;
                    this.OnPropertyChanged("OutlookPollingLimit");
                }
            }
        }

        /// <summary>
        /// Gets the outlook polling limit durations.
        /// </summary>
        /// <value>
        /// The outlook polling limit durations.
        /// </value>
        public TimeSpan[] OutlookPollingLimitDurations { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [load private outlook appointments].
        /// </summary>
        /// <value>
        /// <c>true</c> if [load private outlook appointments]; otherwise, <c>false</c>.
        /// </value>
        public bool LoadPrivateOutlookCalendarItems
        {
            get
            {
                return this.loadPrivateOutlookCalendarItems;
            }

            set
            {
                this.loadPrivateOutlookCalendarItems = value;
                this.OnPropertyChanged("LoadPrivateOutlookCalendarItems");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether expand outlook recurrences.
        /// </summary>
        /// <value>
        /// <c>true</c> if [expand outlook recurrences]; otherwise, <c>false</c>.
        /// </value>
        public bool ExpandOutlookRecurrences
        {
            get
            {
                return this.expandOutlookRecurrences;
            }

            set
            {
                this.expandOutlookRecurrences = value;
                this.OnPropertyChanged("ExpandOutlookRecurrences");
            }
        }

        /// <summary>
        /// Gets the available calendars.
        /// </summary>
        public ObservableCollection<Calendar> AvailableCalendars
        {
            get
            {
                return this.availableCalendars;
            }
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns><c>true</c> if page is valid; otherwise, <c>false</c>.</returns>
        public override bool Save()
        {
            DaldaViaApplication.Current.ApplicationSettings.SkipOutlookCalendarItems = !this.LoadOutlookCalendarItems;
            DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.LoadPrivateOutlookCalendarItems = this.LoadPrivateOutlookCalendarItems;
            DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.ExpandOutlookRecurrences = this.ExpandOutlookRecurrences;
            DaldaViaApplication.Current.ApplicationSettings.LoadOutlookSenderData = this.LoadOutlookSenderData;

            // Must run before the next assignment: it rewrites AdditionalCalendarsToLoad from the
            // selected calendars, which is then copied to the settings; in the reverse order the
            // previous string would be saved.
            this.StoreSelectedCalendars();

            DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.AdditionalCalendarsToLoad = this.AdditionalCalendarsToLoad;
            DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.OutlookPollingLimit = this.OutlookPollingLimit;

            // Returns false in every case, after all values have been written.
            return false;
        }

        /// <summary>
        /// Validates the page.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>Validation message.</returns>
        protected override string Validate(string property)
        {
            // No rule is enforced on this page; every property reports an empty message.
            return string.Empty;
        }

        /// <summary>
        /// Marks as selected each available calendar named in AdditionalCalendarsToLoad; it only
        /// sets IsSelected to true and never clears it, and it runs once the list has been filled.
        /// </summary>
        protected void ExtractSelectedCalendars()
        {
            Logger.Write(LogLevel.Debug, "CalendarOptions.ExtractSelectedCalendars");

            if (!string.IsNullOrEmpty(this.AdditionalCalendarsToLoad))
            {
                // Empty entries are kept; for "Team|Holidays||AB12" the parts are "Team|Holidays",
                // matched by group and name, and "AB12", matched by entry ID.
                string[] calendars = this.AdditionalCalendarsToLoad.Split(new string[] { "||" }, StringSplitOptions.None);
                for (int i = 0; i < calendars.Length; i++)
                {
                    string calendar = calendars[i];
                    IEnumerable<Calendar> entries = null;
                    if (calendar.Contains('|'))
                    {
                        // A calendar named "Holidays" in group "Team" matches "Team|Holidays";
                        // every matching calendar is selected, not only the first.
                        entries = this.availableCalendars.Where(c => (c.Group + "|" + c.Name) == calendar);
                    }
                    else
                    {
                        entries = this.availableCalendars.Where(c => c.EntryID == calendar);
                    }

                    // The filter is deferred and evaluated here, within the same pass, against
                    // this pass's calendar string.
                    foreach (Calendar entry in entries)
                    {
                        entry.IsSelected = true;
                    }
                }
            }

            Logger.Write(LogLevel.Debug, "CalendarOptions.ExtractSelectedCalendars: Done.");
        }

        /// <summary>
        /// Called from Save; it writes through the property setter, so a notification is raised
        /// only when the rebuilt string differs.
        /// </summary>
        protected void StoreSelectedCalendars()
        {
            // Rebuilds the list from the selected calendars' StorageName joined with "||"; when
            // none are selected, the result is an empty string. Until the calendar list has
            // finished loading, the stored string is kept as it is.
            if (!this.calendarsLoaded)
            {
                return;
            }

            // The joined order follows AvailableCalendars, which is the order in which the folders
            // were enumerated.
            this.AdditionalCalendarsToLoad = string.Join("||", this.availableCalendars.Where(x => x.IsSelected).Select(x => x.StorageName));
        }

        /// <summary>
        /// Observable.Create defers the enumeration until the Subscribe call below; the producer
        /// schedules its work on the task pool, reports each non-default calendar folder, then
        /// completes.
        /// </summary>
        private void LoadOutlookCalendars()
        {
            Logger.Write(LogLevel.Debug, "CalendarOptions.LoadOutlookCalendars");
            var query = Observable.Create<Calendar>(
                o =>
                {
                    var disposable = new CancellationDisposable();
                    // Runs off the UI thread, so OnNext and OnCompleted arrive on a pool thread
                    // and the subscriber has to marshal back to the dispatcher.
                    TaskPoolScheduler.Default.Schedule(() =>
                        {
                            try
                            {
                                Logger.Write(LogLevel.Debug, "CalendarOptions.LoadOutlookCalendars: Getting outlook/calendars.");

                                Outlook outlook = new Outlook();
                                OutlookRaw.MAPIFolder calendarFolder = outlook.Session.GetDefaultFolder(OutlookRaw.OlDefaultFolders.olFolderCalendar);
                                // Opens an explorer on the default calendar folder to reach its
                                // navigation pane; if the current module isn't a calendar module,
                                // the cast yields null and nothing is reported, though completion
                                // still follows.
                                OutlookRaw.CalendarModule calendarModule = (outlook.Explorers.Add(calendarFolder, OutlookRaw.OlFolderDisplayMode.olFolderDisplayNormal).NavigationPane.CurrentModule as OutlookRaw.CalendarModule);

                                if (calendarModule != null)
                                {
                                    foreach (OutlookRaw.NavigationGroup group in calendarModule.NavigationGroups)
                                    {
                                        foreach (OutlookRaw.NavigationFolder folder in group.NavigationFolders)
                                        {
                                            // Both start as "unknown" and are read in separate try
                                            // blocks, so a log message still carries whichever
                                            // value could be read when the other throws.
                                            string folderName = "unknown";
                                            string entryId = folderName;

                                            try
                                            {
                                                folderName = folder.DisplayName;
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                entryId = folder.Folder.EntryID;
                                            }
                                            catch
                                            {
                                            }

                                            try
                                            {
                                                // The default calendar is left out by comparing
                                                // entry IDs; a failure on one folder is logged at
                                                // trace level and the loop moves on to the next.
                                                if (folder.Folder.EntryID != calendarFolder.EntryID)
                                                {
                                                    o.OnNext(new Calendar { Name = folder.DisplayName, IsSelected = false, Group = group.Name, EntryID = folder.Folder.EntryID });
                                                    Logger.Write(LogLevel.Debug, () => string.Format("CalendarOptions.LoadOutlookCalendars: Added calendar '{0}' ({1}).", entryId, folderName));
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Logger.Write(LogLevel.Trace, "CalendarOptions.LoadOutlookCalendars: Could not get information for calendar '{0}' ({2})\r\n\t{1}", folderName, ex.Message, entryId);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure outside the per-folder handling, such as creating the
                                // Outlook application, is logged here instead of being passed to
                                // OnError.
                                Logger.Write(LogLevel.Trace, ex, "CalendarOptions.LoadOutlookCalendars: Could not LoadOutlookCalendars.");
                            }

                            Logger.Write(LogLevel.Debug, "CalendarOptions.LoadOutlookCalendars: OnCompleted.");
                            // Reached after success and after a caught failure alike, so
                            // completion, selection restore and calendarsLoaded follow even when
                            // few or no calendars were reported.
                            o.OnCompleted();
                        });
                    return disposable;
                });

            // Cleared before subscribing, so the list holds only this load's results.
            this.availableCalendars.Clear();
            // ObserveOnDispatcher uses the dispatcher of the thread making this call, so additions
            // to the bound collection and the completion steps run there.
            query.ObserveOnDispatcher().Subscribe(
                x =>
                {
                    this.availableCalendars.Add(x);
                },
                ex => ErrorDialog.ShowErrorMessage(ex),
                () =>
                {
                    // Selections are restored only after every calendar has been added; the flag
                    // is then set so that a later Save rebuilds the string from the list.
                    this.ExtractSelectedCalendars();
                    this.calendarsLoaded = true;
                });
        }
    }
}
