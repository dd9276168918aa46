/*
 * Drives the timesheet calendar's settings panel: the data context connection, the user whose
 * timesheets are shown, the selected date, and which formatting profiles are visible and selected.
 * Selecting a connection initializes it on a background task, then on the UI thread hands it to
 * the shared TimesheetCalendarViewModel and runs RefreshDataContext, which loads devices and then
 * global settings, users, formatting profiles and template timesheets. Profile state lives both in
 * memory and in ApplicationSettings (visible IDs, last selected ID), and
 * UpdateVisibleFormattingProfiles reconciles the two. Busy state is tracked by AddJob/RemoveJob
 * pairs keyed by resource strings.
 */
namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Media;
    using Telerik.Windows.Controls;
    using DaldaVia.Data;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel.View;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.Data.Security;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Commands;
    using DaldaVia.UI.Common.Composition;
    using DaldaVia.UI.Common.Events;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.Windows.Controls;
    using DaldaVia.Windows.Controls.ModelEntityControls;
    using DaldaVia.Common;
    using System.Threading.Tasks;
    using System.Text.RegularExpressions;
    using DaldaVia.UI.Modules.TimesheetCalendar.Configuration;
    using DaldaVia.Data.DataModel;
    using System.Linq;
    using System.Reactive.Linq;
    using FormattingPropertyValue = DaldaVia.UI.Modules.TimesheetCalendar.Configuration.FormattingPropertyValue;

    /// <summary>
    /// View model for the calendar settings (data context connection, user, date and formatting profiles).
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CalendarSettingsViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Assigned only in the setter's UI-thread continuation after initialization succeeds, so
        /// the getter keeps returning the previous connection while a new one is still
        /// initializing.
        /// </summary>
        private DataContextConnection selectedDataContextConnection;
        private List<EntityObject> users;
        private EntityObject selectedUser;
        /// <summary>
        /// All loaded profiles, sorted by name; its setter also runs
        /// UpdateVisibleFormattingProfiles, so replacing the list can change the visible list and
        /// the selection.
        /// </summary>
        private List<FormattingProfileContainer> formattingProfiles;
        /// <summary>
        /// Subset of formattingProfiles whose IDs appear in
        /// ApplicationSettings.VisibleFormattingProfiles; the SelectedFormattingProfile setter
        /// accepts only a member of this list.
        /// </summary>
        private List<FormattingProfileContainer> visibleFormattingProfiles;
        /// <summary>
        /// Every color row loaded from the database, across all profiles; LoadFormattingProfiles
        /// attaches them to profiles by the ObjectUuid of the profile each row references.
        /// </summary>
        private List<EntityObject> formattingProfileColors;
        private FormattingProfileContainer selectedFormattingProfile;
        private DateTime selectedDate;
        /// <summary>
        /// Month shown by the calendar; it is only read when UpdateCalendar runs, together with
        /// selectedDate.
        /// </summary>
        private DateTime displayDate;
        private TimesheetCalendarViewModel timesheetCalendarViewModel;
        /// <summary>
        /// ID of a profile just created in the dialog; the next LoadFormattingProfiles completion
        /// selects it ahead of any other choice and then resets this field to null.
        /// </summary>
        private Guid? newSelectedFormattingProfile;
        private bool hidePlannedHoursOfWork;
        /// <summary>
        /// Member path used to display users when the selection list offers no usable bound column;
        /// LoadUsers may replace it.
        /// </summary>
        private string userSelectionDisplayMemberPath = "Fullname";
        #endregion

        #region Constructors
        /// <summary>
        /// Wires up the commands and subscribes to the calendar's PropertyChanged and to the global
        /// DataUpdated event; nothing is loaded from the database until a connection is selected,
        /// for example through Initialize.
        /// </summary>
        public CalendarSettingsViewModel()
        {
            // The command cannot execute while IsBusy is true, so a refresh is not started by the
            // user while a job is registered.
            this.RefreshDataContextCommand = new DelegateCommand<object>(
                (p) => !IsBusy,
                (p) =>
                {
                    this.RefreshDataContext();
                });

            // The calendar view model comes from the composition catalog instead of being created
            // here; selection changes made in this class are written into it.
            this.TimesheetCalendarViewModel = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>();
            this.TimesheetCalendarViewModel.PropertyChanged += this.TimesheetCalendarViewModel_PropertyChanged;
            // DisplayDate is set before SelectedDate because the SelectedDate setter calls
            // UpdateCalendar, which passes both dates to SelectDay.
            this.DisplayDate = DateTime.Today.FirstDayOfMonth();
            this.SelectedDate = DateTime.Today;

            // Enabled only for a FormattingProfileContainer whose profile entity grants Delete
            // permission; any other parameter disables the command.
            this.DeleteFormattingProfile = new DelegateCommand<object>(
                (e) => e is FormattingProfileContainer && ((FormattingProfileContainer)e).FormattingProfile.HasEntityPermission(PermissionType.Delete),
                (e) =>
                {
                    FormattingProfileContainer formattingProfileContainer = e as FormattingProfileContainer;
                    if (formattingProfileContainer != null)
                    {
                        // The confirmation is asynchronous; the deletion runs in the callback and
                        // only when DialogResult is true, so false or null leaves the profile
                        // untouched.
                        RadWindow.Confirm(
                            string.Format(Properties.Resources.FormattingProfile_ConfirmDeleteProfile, formattingProfileContainer.Name),
                            (sender2, e2) =>
                            {
                                if (e2.DialogResult == true)
                                {
                                    try
                                    {
                                        // we must manually delete the color mappings of the formatting profile
                                        foreach (EntityObject colorMapping in this.SelectedDataContextConnection.FullDataContext.Select("From C In APP_FormattingProfileColor Where C.APP_FormattingProfile.APP_FormattingProfileUuid = @FormattingProfileUuid Select C", new[] { new QueryParameter("@FormattingProfileUuid", formattingProfileContainer.FormattingProfile.ObjectUuid) }))
                                        {
                                            // Color rows are deleted before the profile row
                                            // itself, so no color row is left referencing a
                                            // deleted profile.
                                            this.SelectedDataContextConnection.FullDataContext.DeleteObject(colorMapping);
                                        }

                                        this.SelectedDataContextConnection.FullDataContext.DeleteObject(formattingProfileContainer.FormattingProfile);

                                        // Subscribers of ModelEntityDataUpdatedEvent are told the
                                        // profile's entity changed, passing the current connection
                                        // type.
                                        EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Publish(new ModelEntityDataUpdatedEventArgs(formattingProfileContainer.FormattingProfile.Entity, null, false, this.SelectedDataContextConnection.ConnectionType));
                                        // The profile's ID is removed from the persisted visible
                                        // list before the reload, so
                                        // UpdateVisibleFormattingProfiles no longer shows it and
                                        // the reload starts from the pruned settings.
                                        this.HideFormattingProfile(formattingProfileContainer);
                                        this.LoadFormattingProfiles();
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure anywhere in the deletion is shown and logged;
                                        // the profile lists are not reloaded in that case.
                                        ErrorDialog.ShowErrorMessage(ex);
                                        Logger.Write(LogLevel.Error, ex);
                                    }
                                }
                            });
                    }
                });

            // Enabled only when the profile grants Update permission; the container's existing
            // configuration is passed so the dialog works on the loaded values.
            this.EditFormattingProfile = new DelegateCommand<object>(
                (e) => e is FormattingProfileContainer && ((FormattingProfileContainer)e).FormattingProfile.HasEntityPermission(PermissionType.Update),
                (e) =>
                {
                    FormattingProfileContainer formattingProfileContainer = e as FormattingProfileContainer;
                    if (formattingProfileContainer != null)
                    {
                        this.OpenFormattingProfileDialog(formattingProfileContainer.FormattingProfile, formattingProfileContainer.FormattingProfileConfiguration);
                    }
                });

            // Always enabled; passing null for both arguments makes OpenFormattingProfileDialog
            // create a new profile entity and a fresh configuration.
            this.NewFormattingProfile = new DelegateCommand<object>(
                (e) => true,
                (e) =>
                {
                    this.OpenFormattingProfileDialog(null, null);
                });

            this.SelectFormattingProfile = new DelegateCommand<object>(
                (e) => { return e != null; },
                (e) =>
                {
                    // A parameter that is not a FormattingProfileContainer becomes null through
                    // "as", which clears the selection.
                    this.SelectedFormattingProfile = e as FormattingProfileContainer;
                });

            this.SelectDataContextConnection = new DelegateCommand<object>(
                (e) => { return e != null; },
                (e) =>
                {
                    // Non-null parameters of another type pass CanExecute but are ignored here.
                    if (e is DataContextConnection dataContextConnection)
                    {
                        this.SelectedDataContextConnection = dataContextConnection;
                    }
                });

            // Flips the profile's ID in the persisted visible list, then rebuilds
            // VisibleFormattingProfiles; hiding the selected profile makes
            // UpdateVisibleFormattingProfiles move the selection to the first visible one or to
            // null.
            this.ToggleFormattingProfileVisibility = new DelegateCommand<object>(
                (e) => { return e != null; },
                (e) =>
                {
                    if (e is FormattingProfileContainer)
                    {
                        FormattingProfileContainer formattingProfileContainer = (FormattingProfileContainer)e;
                        // The stored array is copied into a list, edited, and assigned back as a
                        // whole new array, so the settings property setter runs.
                        List<Guid> list = DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles.ToList();

                        if (DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles.Contains(formattingProfileContainer.FormattingProfileConfiguration.ObjectUuid))
                        {
                            list.Remove(formattingProfileContainer.FormattingProfileConfiguration.ObjectUuid);
                        }
                        else
                        {
                            list.Add(formattingProfileContainer.FormattingProfileConfiguration.ObjectUuid);
                        }

                        DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles = list.ToArray();
                        this.UpdateVisibleFormattingProfiles();
                    }
                });

            // Changes to user details, global settings, formatting profiles or their colors made
            // elsewhere reach DataUpdated through this subscription.
            EventAggregator.Instance.GetEvent<DataUpdatedEvent>().Subscribe(this.DataUpdated);
        }
        #endregion

        #region Commands

        /// <summary>
        /// Gets the command that refreshes the data context
        /// </summary>
        public DelegateCommand<object> RefreshDataContextCommand { get; private set; }

        /// <summary>
        /// Gets the edit formatting profile command
        /// </summary>
        public DelegateCommand<object> EditFormattingProfile { get; private set; }

        /// <summary>
        /// Gets the delete formatting profile command
        /// </summary>
        public DelegateCommand<object> DeleteFormattingProfile { get; private set; }

        /// <summary>
        /// Gets the new formatting profile command
        /// </summary>
        public DelegateCommand<object> NewFormattingProfile { get; private set; }

        /// <summary>
        /// Gets the select formatting profile command
        /// </summary>
        public DelegateCommand<object> SelectFormattingProfile { get; private set; }

        /// <summary>
        /// Gets the select data context connection command
        /// </summary>
        public DelegateCommand<object> SelectDataContextConnection { get; private set; }

        /// <summary>
        /// Gets the enable/disable formatting profile visibility command
        /// </summary>
        public DelegateCommand<object> ToggleFormattingProfileVisibility { get; private set; }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the default data context connection.
        /// </summary>
        public string DefaultDataContextConnectionName { get; set; }

        /// <summary>
        /// Gets the users.
        /// </summary>
        public List<EntityObject> Users
        {
            get
            {
                return this.users;
            }

            // No equality check: every assignment raises PropertyChanged, even with the same list.
            private set
            {
                this.users = value;
                this.OnPropertyChanged("Users");
            }
        }

        /// <summary>
        /// Gets or sets the selected user.
        /// </summary>
        /// <value>The selected user.</value>
        public EntityObject SelectedUser
        {
            get
            {
                return this.selectedUser;
            }

            set
            {
                // Reference comparison; assigning the same entity object again does nothing.
                if (this.selectedUser != value)
                {
                    this.selectedUser = value;
                    this.OnPropertyChanged("SelectedUser");
                    // Setting null only updates the property; the calendar keeps its previous user
                    // and is not redrawn.
                    if (this.selectedUser != null)
                    {
                        // The calendar receives the new user first, then SelectDay is called again
                        // with the current display and selected dates.
                        this.TimesheetCalendarViewModel.SelectedUser = this.selectedUser;

                        this.UpdateCalendar();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a list of all available formatting profiles.
        /// </summary>
        public List<FormattingProfileContainer> FormattingProfiles
        {
            get
            {
                return this.formattingProfiles;
            }

            private set
            {
                this.formattingProfiles = value;
                this.OnPropertyChanged("FormattingProfiles");
                // Keeps the visible list in step with every new profile list; this may change
                // SelectedFormattingProfile before the caller sets its own choice.
                this.UpdateVisibleFormattingProfiles();
            }
        }

        /// <summary>
        /// Gets a list of all visible formatting profiles.
        /// </summary>
        public List<FormattingProfileContainer> VisibleFormattingProfiles
        {
            get
            {
                return this.visibleFormattingProfiles;
            }

            private set
            {
                this.visibleFormattingProfiles = value;
                this.OnPropertyChanged("VisibleFormattingProfiles");
            }
        }

        /// <summary>
        /// Gets a list of all available color schemes.
        /// </summary>
        public List<EntityObject> FormattingProfileColors
        {
            get
            {
                return this.formattingProfileColors;
            }

            private set
            {
                this.formattingProfileColors = value;
                this.OnPropertyChanged("FormattingProfileColors");
            }
        }

        /// <summary>
        /// Gets or sets the selected formatting profile.
        /// </summary>
        /// <value>The selected formatting profile.</value>
        public FormattingProfileContainer SelectedFormattingProfile
        {
            get
            {
                return this.selectedFormattingProfile;
            }

            set
            {
                // Kept to decide below whether timesheets must be reloaded: only a change away
                // from an existing selection triggers a reload.
                FormattingProfileContainer previouslySelectedFormattingProfile = this.selectedFormattingProfile;

                if (this.selectedFormattingProfile != value)
                {
                    // Every profile's brushes are reset and IsSelected cleared before the new one
                    // is marked, so at most one container is flagged; FormattingProfiles must
                    // already be loaded for a changing value.
                    foreach (FormattingProfileContainer formattingProfileContainer in this.FormattingProfiles)
                    {
                        formattingProfileContainer.FormattingProfileConfiguration.BackgroundValues.ForEach((b) => b.ResetBrush());
                        formattingProfileContainer.FormattingProfileConfiguration.VisibleBackgroundValues.ToList().ForEach((b) => b.ResetBrush());
                        formattingProfileContainer.IsSelected = false;
                    }

                    // A value not found among the visible profiles by ObjectUuid is stored as
                    // null, so the selection can only be a visible profile; selecting a hidden
                    // profile clears the selection instead.
                    if ((value == null) || (this.VisibleFormattingProfiles.FirstOrDefault(f => (f != null) && (f.FormattingProfile.ObjectUuid == value.FormattingProfile.ObjectUuid)) == null))
                    {
                        this.selectedFormattingProfile = null;
                    }
                    else
                    {
                        this.selectedFormattingProfile = value;
                    }

                    if (this.selectedFormattingProfile != null)
                    {
                        this.selectedFormattingProfile.IsSelected = true;
                    }

                    // Raised after the IsSelected flags are set, so bindings see a consistent
                    // state.
                    this.OnPropertyChanged("SelectedFormattingProfile");

                    if (this.selectedFormattingProfile == null)
                    {
                        // With no profile selected, the calendar gets no configuration.
                        this.TimesheetCalendarViewModel.SelectedFormattingProfileConfiguration = null;
                    }
                    else
                    {
                        this.TimesheetCalendarViewModel.SelectedFormattingProfileConfiguration = this.selectedFormattingProfile.FormattingProfileConfiguration;
                    }

                    // Persist the last selected formatting profile to ApplicationSettings
                    if (this.selectedFormattingProfile != null)
                    {
                        DaldaViaApplication.Current.ApplicationSettings.SelectedFormattingProfile = this.selectedFormattingProfile.FormattingProfile.ObjectUuid;
                    }
                    else
                    {
                        // When nothing is selected Guid.Empty is stored; LoadFormattingProfiles
                        // skips the ID lookup in that case and falls back to the first profile by
                        // name.
                        DaldaViaApplication.Current.ApplicationSettings.SelectedFormattingProfile = Guid.Empty;
                    }

                    // Reload timesheets if new profile was selected, and timesheets were already loaded before.
                    if ((this.TimesheetCalendarViewModel.SelectedMonth != null) && (previouslySelectedFormattingProfile != null))
                    {
                        // The first selection after startup has no previous profile and therefore
                        // does not reload here; the initial load happens when
                        // LoadFormattingProfiles completes and calls LoadTimesheets.
                        this.TimesheetCalendarViewModel.SelectedMonth.ReloadTimesheets();
                    }

                    // Template timesheets are reloaded on every actual selection change, including
                    // a change to null.
                    this.TimesheetCalendarViewModel.LoadTemplateTimesheets(false, false);
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected data context connection
        /// </summary>
        public DataContextConnection SelectedDataContextConnection
        {
            get
            {
                return this.selectedDataContextConnection;
            }

            set
            {
                // A null connection is ignored and the current one stays selected.
                if (value != null)
                {
                    // The job is registered before the background task starts; each outcome
                    // removes it: the success continuation, the fault continuation, or the catch
                    // block below.
                    this.AddJob(Properties.Resources.TimeframeSelector_InitializeDataContextJob);

                    try
                    {
                        // Initialization runs off the UI thread and is skipped for a connection
                        // already initialized, so reselecting the same connection goes straight to
                        // the continuation and refreshes everything again.
                        var task = Task.Factory.StartNewWithCulture(() =>
                        {
                            if (!value.Initialized)
                            {
                                value.Initialize(true, false, true);
                            }
                        });

                        // FromCurrentSynchronizationContext captures the context of the thread
                        // running the setter, so the setter must run on the UI thread for this
                        // continuation to touch bound properties; it runs only if the task
                        // completed without exception.
                        task.ContinueWith(
                            (t) =>
                        {
                            try
                            {
                                // If initialization ends without a DataContext, the field stays
                                // unchanged and nothing is refreshed; only the job is removed.
                                if (value.Initialized && (value.DataContext != null))
                                {
                                    this.selectedDataContextConnection = value;

                                    // Set to true whenever the global settings entity has this
                                    // column; LoadGlobalSettings later reads the stored value and
                                    // may set it back to false.
                                    if (this.SelectedDataContextConnection.DataContext.Model.Entities["APP_GlobalSettings"].Properties.Contains("USR_HidePlannedHoursOfWork"))
                                    {
                                        this.HidePlannedHoursOfWork = true;
                                    }

                                    // The model is refreshed before listeners are notified, and
                                    // the calendar receives the connection before
                                    // RefreshDataContext starts its loads.
                                    this.SelectedDataContextConnection.FullDataContext.RefreshModel();
                                    this.OnPropertyChanged("SelectedDataContextConnection");

                                    this.TimesheetCalendarViewModel.SelectedDataContextConnection = this.selectedDataContextConnection;
                                    this.RefreshDataContext();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Errors in this continuation are shown but not logged; the job is
                                // removed afterwards in both cases.
                                ErrorDialog.ShowErrorMessage(ex);
                            }

                            this.RemoveJob(Properties.Resources.TimeframeSelector_InitializeDataContextJob);
                        },
                            System.Threading.CancellationToken.None,
                            TaskContinuationOptions.OnlyOnRanToCompletion,
                            TaskScheduler.FromCurrentSynchronizationContext());

                        // handle any errors during loading
                        task.ContinueWith(
                            (t) =>
                        {
                            // Runs only when the initialization task faulted; t.Exception is an
                            // AggregateException, so InnerException is the first exception thrown
                            // by Initialize.
                            this.RemoveJob(Properties.Resources.TimeframeSelector_InitializeDataContextJob);
                            Exception exception = t.Exception.InnerException;
                            Logger.Write(LogLevel.Error, exception);

                            // A nested exception whose lowercased message contains "is locked" is
                            // shown as a plain message instead of a full error dialog; for example
                            // "Database Is Locked" becomes "database is locked" and matches.
                            if ((exception.InnerException != null) && exception.InnerException.Message.ToLower().Contains("is locked"))
                            {
                                ErrorDialog.ShowMessage(exception.InnerException.Message);
                            }
                            else
                            {
                                ErrorDialog.ShowErrorMessage(exception);
                            }
                        },
                            System.Threading.CancellationToken.None,
                            TaskContinuationOptions.OnlyOnFaulted,
                            TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    catch (Exception ex)
                    {
                        // Only catches failures while creating the task or scheduling its
                        // continuations; failures inside the task reach the fault continuation
                        // above.
                        Logger.Write(LogLevel.Error, ex);
                        this.RemoveJob(Properties.Resources.TimeframeSelector_InitializeDataContextJob);
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the user display name. Can be configured using the data model view 'TimesheetUserDetailSelectionList'.
        /// </summary>
        public string UserSelectionDisplayMemberPath
        {
            get
            {
                return this.userSelectionDisplayMemberPath;
            }

            private set
            {
                this.userSelectionDisplayMemberPath = value;
                this.OnPropertyChanged("UserSelectionDisplayMemberPath");
            }
        }

        /// <summary>
        /// Gets or sets the selected date.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return this.selectedDate; }
            set
            {
                if (this.selectedDate != value)
                {
                    this.selectedDate = value;
                    this.OnPropertyChanged("SelectedDate");
                    // Any change redraws the calendar; when the calendar reports back the same
                    // date through SelectedDay, the equality check ends the round trip.
                    this.UpdateCalendar();
                }
            }
        }

        /// <summary>
        /// Gets or sets the display date.
        /// </summary>
        public DateTime DisplayDate
        {
            get { return this.displayDate; }
            set
            {
                if (this.displayDate != value)
                {
                    this.displayDate = value;
                    // Does not call UpdateCalendar; the new month is used the next time
                    // SelectedDate or SelectedUser changes.
                    this.OnPropertyChanged("DisplayDate");
                }
            }
        }

        /// <summary>
        /// Gets the timesheetcalendarviewmodel.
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

        /// <summary>
        ///  Gets or sets a value indicating whether the planned hours of work should be hidden.
        /// </summary>
        /// <remarks>
        /// This behavior can be configured using the global setting USR_HidePlannedHoursOfWork
        /// </remarks>
        public bool HidePlannedHoursOfWork
        {
            get
            {
                return this.hidePlannedHoursOfWork;
            }

            set
            {
                if (this.hidePlannedHoursOfWork != value)
                {
                    this.hidePlannedHoursOfWork = value;
                    this.OnPropertyChanged("HidePlannedHoursOfWork");
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // With a default name set, the connection is looked up by exact name; if none matches,
            // connection stays null and the setter ignores it. Without a name, the default
            // connection is used.
            DataContextConnection connection = null;

            if (!string.IsNullOrEmpty(this.DefaultDataContextConnectionName))
            {
                connection = DaldaVia.UI.Common.DataContextConnections.Current.FirstOrDefault(x => x.Name == this.DefaultDataContextConnectionName);
            }
            else
            {
                connection = DaldaVia.UI.Common.DataContextConnections.Default;
            }

            // Running the assignment through the dispatcher means
            // TaskScheduler.FromCurrentSynchronizationContext in the setter picks up the
            // dispatcher's context.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.SelectedDataContextConnection = connection;
                    // If SelectedDate already equals today, the equality check makes this a no-op.
                    this.SelectedDate = System.DateTime.Today;
                }));
        }

        /// <summary>
        /// Called when data is updated
        /// </summary>
        /// <param name="types">The types.</param>
        public void DataUpdated(EntityObjectTypes types)
        {
            // The flags are tested bitwise. User detail or global settings changes trigger a full
            // refresh, which already reloads profiles, so the else branch avoids a second load;
            // for UserDetail | FormattingProfile only RefreshDataContext runs.
            if (((types & EntityObjectTypes.UserDetail) == EntityObjectTypes.UserDetail) || ((types & EntityObjectTypes.GlobalSettings) == EntityObjectTypes.GlobalSettings))
            {
                this.RefreshDataContext();
            }
            else if (((types & EntityObjectTypes.FormattingProfile) == EntityObjectTypes.FormattingProfile) || ((types & EntityObjectTypes.FormattingProfileColor) == EntityObjectTypes.FormattingProfileColor))
            {
                this.LoadFormattingProfiles();
            }
        }

        /// <summary>
        /// Refreshes the data context
        /// </summary>
        private void RefreshDataContext()
        {
            // Prepared queries are dropped before anything is reloaded from the connection.
            this.TimesheetCalendarViewModel.ClearPreparedQueries();

            // The emitted devices are ignored; only completion matters. The follow-up loads run on
            // the dispatcher after all devices arrive, and none of them run if LoadDevices reports
            // an error.
            this.TimesheetCalendarViewModel.LoadDevices().ObserveOnDispatcher().Subscribe(
                eo =>
                {
                }, ex =>
                {
                    ErrorDialog.ShowErrorMessage(ex);
                    Logger.Write(LogLevel.Error, ex);
                },
            () =>
                {
                    // The ribbon tab's action items are rebuilt from the current data context
                    // before the dependent loads start.
                    CompositionCatalog.Current.GetExportedValue<TimesheetRibbonTabViewModel>().UpdateActionItems(this.SelectedDataContextConnection.DataContext);
                    this.LoadGlobalSettings();
                    this.LoadUsers();
                    this.LoadFormattingProfiles();
                    this.TimesheetCalendarViewModel.LoadTemplateTimesheets(true, true);
                });
        }

        /// <summary>
        /// Loads a global setting
        /// </summary>
        private void LoadGlobalSettings()
        {
            // The global settings query only runs when the model has this column; otherwise the
            // flag is false.
            if (this.SelectedDataContextConnection.DataContext.Model.Entities["APP_GlobalSettings"].Properties.Contains("USR_HidePlannedHoursOfWork"))
            {
                // Uses the users job label for its busy indicator.
                this.AddJob(Properties.Resources.TimesheetCalendar_LoadUsersJob);
                // Tracks whether any row came back; with no rows the flag is set to false on
                // completion, and with several rows the last one wins.
                bool settingFound = false;

                this.SelectedDataContextConnection.FullDataContext.SelectAsync("From G In APP_GlobalSettings Select New With { G.USR_HidePlannedHoursOfWork }").ObserveOnDispatcher().Subscribe(
                    eo =>
                        {
                            settingFound = true;
                            bool? hidePlannedHoursOfWork = eo.GetMember("USR_HidePlannedHoursOfWork") as bool?;
                            // A null or non-boolean value counts as false.
                            this.HidePlannedHoursOfWork = hidePlannedHoursOfWork.HasValue ? hidePlannedHoursOfWork.Value : false;
                        }, ex =>
                        {
                            // On error the previous flag value remains and the job is removed.
                            this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadUsersJob);
                            ErrorDialog.ShowErrorMessage(ex);
                            Logger.Write(LogLevel.Error, ex);
                        }, () =>
                        {
                            if (!settingFound)
                            {
                                this.HidePlannedHoursOfWork = false;
                            }

                            this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadUsersJob);
                        });
            }
            else
            {
                this.HidePlannedHoursOfWork = false;
            }
        }

        /// <summary>
        /// Loads the user names
        /// </summary>
        private void LoadUsers()
        {
            // With the "TimesheetUserDetailSelectionList" view in the model, users come from that
            // named list; without it, LoadUsers(null) queries the user details directly.
            if (this.SelectedDataContextConnection.DataContext.Model.EntityViews.Contains("TimesheetUserDetailSelectionList"))
            {
                this.AddJob(Properties.Resources.TimesheetCalendar_LoadUsersJob);

                try
                {
                    var users = new List<EntityObject>();

                    NamedList list = new NamedList { MaximumNumberOfRows = null, DataContextConnection = this.SelectedDataContextConnection, ListName = "TimesheetUserDetailSelectionList" };
                    // If the list reports an error, the message is shown and users are loaded by
                    // the fallback query instead.
                    list.ErrorOccured += (sender, e) =>
                    {
                        ErrorDialog.ShowMessage(e.Error);
                        this.LoadUsers(null);
                    };

                    // Loaded items are appended to the captured list and passed to
                    // LoadUsers(users), which checks their entity type before use.
                    list.ItemsChanged += (sender, e) =>
                    {
                        if (list.Items != null)
                        {
                            list.Items.ToList().ForEach(i => { users.Add(i); });
                        }

                        this.LoadUsers(users);
                    };

                    // An execution error after the reload is rethrown, so the catch block below
                    // shows it and falls back to the full user query.
                    list.ReloadData(true);

                    if (!string.IsNullOrEmpty(list.ExecutionError))
                    {
                        throw new Exception(list.ExecutionError);
                    }

                    // The first bound column whose content starts with "=Current." supplies the
                    // display path. For "=Current.Fullname" the path becomes "Fullname";
                    // "=Current.Manager.Name" fails the single-word pattern, so the entity's
                    // default display property is used.
                    BoundCell boundCell = list.List.Columns.Where(c => c is BoundCell).Cast<BoundCell>().FirstOrDefault(c => c.Content.StartsWith("=Current."));
                    if ((boundCell != null) && Regex.IsMatch(boundCell.Content.Replace("=Current.", string.Empty), @"^\w+$"))
                    {
                        this.UserSelectionDisplayMemberPath = boundCell.Content.Replace("=Current.", string.Empty);
                    }
                    else
                    {
                        this.UserSelectionDisplayMemberPath = this.SelectedDataContextConnection.DataContext.Model.Entities["APP_UserDetail"].DefaultDisplayPropertyName;
                    }

                    // This removes the job added above; LoadUsers(users) adds its own job, which
                    // SetUser removes.
                    this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadUsersJob);
                }
                catch (Exception ex)
                {
                    // Any failure while building or reading the list is shown, users fall back to
                    // the direct query, and the job is removed.
                    ErrorDialog.ShowErrorMessage(ex);
                    this.LoadUsers(null);
                    this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadUsersJob);
                }
            }
            else
            {
                this.LoadUsers(null);
            }
        }

        /// <summary>
        /// Sets the user selection.
        /// </summary>
        /// <param name="users">The users.</param>
        private void LoadUsers(List<EntityObject> users)
        {
            // Removed in SetUser on success, or in the query's error handler.
            this.AddJob(Properties.Resources.TimesheetCalendar_LoadUsersJob);

            // Only the first item's entity name is checked; rows of another entity make the list
            // unusable, so it is discarded and the display path is reset to "Fullname".
            if ((users != null) && (users.Count > 0) && (users.First().Entity.Name != "APP_UserDetail"))
            {
                string errorMessageDetail = "The list of users could not be loaded. Perhaps an invalid USR_TimesheetUserDetailSelectionList is specified.";
                ErrorDialog.ShowErrorMessage("User list could not be loaded.", errorMessageDetail);
                Logger.Write(LogLevel.Error, errorMessageDetail);
                users = null;
                this.UserSelectionDisplayMemberPath = "Fullname";
            }

            // If the user list could not be loaded using the user selection list, then get all users (but not if a user selection list is defined, for security reasons)
            if (users == null)
            {
                users = new List<EntityObject>();

                // The current user's name is bound as a parameter so that user is included even
                // when marked hidden.
                QueryParameter[] parameters = { new QueryParameter("@Username", this.SelectedDataContextConnection.DataContext.Environment.CurrentUser.GetMember("Username").ToString()) };

                // Returns users whose APP_IsHidden is null or false, plus the current user,
                // ordered by full name; SetUser runs only after all rows have arrived.
                this.SelectedDataContextConnection.FullDataContext.SelectAsync("From U In UserDetail.Include(*) Where (U.APP_IsHidden = Null Or U.APP_IsHidden = False) Or U.APP_Username = @Username Order By U.APP_Fullname Select U", parameters).ObserveOnDispatcher().Subscribe(
                    eo =>
                    {
                        users.Add(eo);
                    }, ex =>
                    {
                        this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadUsersJob);
                        ErrorDialog.ShowErrorMessage(ex);
                        Logger.Write(LogLevel.Error, ex);
                    }, () =>
                    {
                        this.SetUser(users);
                    });
            }
            else
            {
                // A list from the selection view is used as is; an empty list passes the entity
                // check above, so it yields no users rather than triggering the fallback query.
                this.SetUser(users);
            }
        }

        /// <summary>
        /// Sets the user
        /// </summary>
        /// <param name="users">The users to set.</param>
        private void SetUser(List<EntityObject> users)
        {
            // Try to select the last selected user, or if not possible, the current user, or if not possible, no user
            string selectedUserName = this.SelectedDataContextConnection.DataContext.Environment.CurrentUser.GetMember("Username").ToString();
            // Preference order: the previously selected user's name, then the current user; names
            // are compared case-insensitively with the invariant culture.
            if (this.SelectedUser != null)
            {
                selectedUserName = (string)this.SelectedUser.GetMember("Username");
            }

            // Users is replaced before the lookup, so the bound list updates even if no user
            // matches.
            this.Users = users;
            EntityObject user = this.Users.FirstOrDefault(u => string.Equals((string)u.GetMember("Username"), selectedUserName, StringComparison.InvariantCultureIgnoreCase));

            if (user == null)
            {
                // Only differs from the first lookup when a previous user was selected but is
                // missing from the new list.
                user = this.Users.FirstOrDefault(u => string.Equals((string)u.GetMember("Username"), this.SelectedDataContextConnection.DataContext.Environment.CurrentUser.GetMember("Username").ToString(), StringComparison.InvariantCultureIgnoreCase));
            }

            // May be null when neither user is in the list; the SelectedUser setter then leaves
            // the calendar untouched.
            this.SelectedUser = user;

            this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadUsersJob);
        }

        /// <summary>
        /// Loads the formatting profiles
        /// </summary>
        private void LoadFormattingProfiles()
        {
            // Two queries are chained: colors first, then profiles in the colors' completion,
            // because each profile is built from the already loaded colors. Results collect in
            // local lists and are published only on completion.
            this.AddJob(Properties.Resources.TimesheetCalendar_LoadFormattingProfilesJob);
            var formattingProfiles = new List<FormattingProfileContainer>();
            var formattingProfileColors = new List<EntityObject>();

            this.SelectedDataContextConnection.FullDataContext.SelectAsync("From F In APP_FormattingProfileColor.Include('APP_FormattingProfile') Order By F.APP_Caption Select F").ObserveOnDispatcher().Subscribe(
                eo =>
                {
                    formattingProfileColors.Add(eo);
                }, ex =>
                {
                    this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadFormattingProfilesJob);
                    ErrorDialog.ShowErrorMessage(ex);
                    Logger.Write(LogLevel.Error, ex);
                }, () =>
                {
                    // Assigned before the profile query starts, so the per-profile color filter
                    // below can read FormattingProfileColors.
                    this.FormattingProfileColors = formattingProfileColors;

                    this.SelectedDataContextConnection.FullDataContext.SelectAsync("From F In APP_FormattingProfile.Include('APP_UserDetail') Order By F.APP_Name Select F").ObserveOnDispatcher().Subscribe(
                        eo =>
                        {
                            try
                            {
                                string name = eo.GetMember("APP_Name") as string;
                                // A name starting with "=" is treated as an expression evaluated
                                // against the profile entity. If evaluation throws or returns
                                // null, the text without the leading "=" is kept, so "=Expr" shows
                                // as "Expr". A null name throws here and that profile is skipped
                                // by the catch below.
                                if (name.StartsWith("="))
                                {
                                    name = name.Substring(1);
                                    try
                                    {
                                        object evaluatedName = eo.Evaluate<object>(name, this.SelectedDataContextConnection.DataContext.Environment);
                                        if (evaluatedName != null)
                                        {
                                            name = evaluatedName.ToString();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Write(LogLevel.Warn, ex, "Could not evaluate name of formatting profile {0}.", new object[] { name });
                                    }
                                }

                                var container = new FormattingProfileContainer() { Name = name, FormattingProfile = eo };

                                List<FormattingPropertyValue> backgroundColorValues = new List<FormattingPropertyValue>();

                                // Colors are matched to the profile by the ObjectUuid of the
                                // profile they reference; colors without a profile are not
                                // attached anywhere.
                                foreach (EntityObject childEntityObject in this.FormattingProfileColors.Where(c => (c.GetMember("APP_FormattingProfile") != null) && (((EntityObject)c.GetMember("APP_FormattingProfile")).ObjectUuid == eo.ObjectUuid)))
                                {
                                    // The color text is parsed with the WPF ColorConverter; an
                                    // unparsable value throws and the whole profile is skipped by
                                    // the catch below.
                                    backgroundColorValues.Add(new FormattingPropertyValue(childEntityObject.GetMember("Caption") as string, ColorConverter.ConvertFromString(childEntityObject.GetMember("Color") as string), childEntityObject, this.SelectedDataContextConnection));
                                }

                                // A null or non-boolean value counts as false.
                                bool? usePlannedHoursOfWorkAsBaseForKeyFigure = eo.GetMember("UsePlannedHoursOfWorkAsBaseForKeyFigure") as bool?;

                                // An empty or missing format pattern defaults to "#,##0.00", which
                                // renders 1234.5 as "1,234.50"; a null percent flag counts as
                                // false.
                                container.FormattingProfileConfiguration = new FormattingProfileConfiguration()
                                {
                                    CaptionExpression = eo.GetMember("APP_CaptionExpression") as string,
                                    BackgroundExpression = eo.GetMember("APP_BackgroundExpression") as string,
                                    FooterExpression = eo.GetMember("APP_FooterExpression") as string,
                                    KeyFigureExpression = eo.GetMember("APP_KeyFigureExpression") as string,
                                    BackgroundValues = backgroundColorValues,
                                    SelectedDataContextConnection = this.SelectedDataContextConnection,
                                    UsePlannedHoursOfWorkAsBaseForKeyFigure = usePlannedHoursOfWorkAsBaseForKeyFigure.HasValue ? usePlannedHoursOfWorkAsBaseForKeyFigure.Value : false,
                                    KeyFigureFormatPattern = string.IsNullOrEmpty(eo.GetMember("APP_KeyFigureFormatPattern") as string) ? @"#,##0.00" : eo.GetMember("APP_KeyFigureFormatPattern") as string,
                                    ShowKeyFigureInPercent = (eo.GetMember("APP_ShowKeyFigureInPercent") as bool?) == null ? false : (bool)eo.GetMember("APP_ShowKeyFigureInPercent")
                                };

                                // The configuration carries the profile's ID because the
                                // visible-profile settings are matched against
                                // FormattingProfileConfiguration.ObjectUuid.
                                container.FormattingProfileConfiguration.ObjectUuid = eo.ObjectUuid;

                                // LoadedBackgroundValues receives the same FormattingPropertyValue
                                // instances as BackgroundValues.
                                backgroundColorValues.ForEach((v) => container.FormattingProfileConfiguration.LoadedBackgroundValues.Add(v));

                                // Only profiles built without exception reach the list; a failing
                                // profile is reported and the others still load.
                                formattingProfiles.Add(container);
                            }
                            catch (Exception ex)
                            {
                                ErrorDialog.ShowErrorMessage("Could not load formatting profile", ex.ToString());
                                Logger.Write(LogLevel.Error, ex, "Could not load formatting profile.");
                            }
                        }, ex =>
                        {
                            // On query error the job is removed and FormattingProfiles keeps its
                            // previous list.
                            this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadFormattingProfilesJob);
                            ErrorDialog.ShowErrorMessage(ex);
                            Logger.Write(LogLevel.Error, ex);
                        }, () =>
                        {
                            // Assigning the list runs UpdateVisibleFormattingProfiles, which may
                            // already change the selection before the explicit choice below.
                            this.FormattingProfiles = formattingProfiles.OrderBy(f => f.Name).ToList();

                            // select the profile that is marked as selected. If nothing is marked as selected take the first profile and select it.
                            Guid selectedGuid = Guid.Empty;

                            // Selection priority: a profile just created in the dialog, then the
                            // current selection, then the ID saved in the application settings.
                            if (this.newSelectedFormattingProfile.HasValue)
                            {
                                selectedGuid = this.newSelectedFormattingProfile.Value;
                                this.newSelectedFormattingProfile = null;
                            }
                            else if (this.SelectedFormattingProfile != null)
                            {
                                selectedGuid = this.SelectedFormattingProfile.FormattingProfile.ObjectUuid;
                            }
                            else
                            {
                                selectedGuid = DaldaViaApplication.Current.ApplicationSettings.SelectedFormattingProfile;
                            }

                            FormattingProfileContainer selectedFormattingProfile = null;

                            if (selectedGuid != Guid.Empty)
                            {
                                // Searches the unsorted local list, which holds the same container
                                // instances as FormattingProfiles.
                                selectedFormattingProfile = formattingProfiles.FirstOrDefault(r => r.FormattingProfile.ObjectUuid.Equals(selectedGuid));
                            }

                            if (selectedFormattingProfile == null)
                            {
                                if (this.FormattingProfiles.Count > 0)
                                {
                                    // Falls back to the first profile by name; if it is not
                                    // visible, the SelectedFormattingProfile setter stores null
                                    // instead.
                                    this.SelectedFormattingProfile = this.FormattingProfiles.OrderBy(f => f.Name).First();
                                }
                                else
                                {
                                    this.SelectedFormattingProfile = null;
                                }
                            }
                            else
                            {
                                this.SelectedFormattingProfile = selectedFormattingProfile;
                            }

                            // Rebuilt in the order the IDs are stored, dropping IDs with no loaded
                            // profile; UpdateVisibleFormattingProfiles orders by name instead.
                            this.VisibleFormattingProfiles = DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles.Select(v => this.FormattingProfiles.FirstOrDefault(f => f.FormattingProfileConfiguration.ObjectUuid == v)).Where(v => v != null).ToList();

                            // The persisted IDs are pruned to existing profiles; stored [A, B]
                            // with B deleted becomes [A].
                            DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles = this.VisibleFormattingProfiles.Where(v => v != null).Select(v => v.FormattingProfile.ObjectUuid).ToArray();

                            // Timesheets are loaded here only if a month is selected and its
                            // entries have not been loaded yet.
                            this.TimesheetCalendarViewModel.FormattingProfilesLoaded = true;

                            if (!this.TimesheetCalendarViewModel.TimesheetEntriesLoaded && (this.TimesheetCalendarViewModel.SelectedMonth != null))
                            {
                                this.TimesheetCalendarViewModel.SelectedMonth.LoadTimesheets();
                            }

                            this.RemoveJob(Properties.Resources.TimesheetCalendar_LoadFormattingProfilesJob);
                        });
                });
        }

        /// <summary>
        /// Updates the visible formatting profiles based on the IDs stored in the application settings.
        /// </summary>
        private void UpdateVisibleFormattingProfiles()
        {
            // The guard matters for toggle, show and hide calls made before the first profile load
            // completes.
            if (this.FormattingProfiles != null)
            {
                // If no visible formatting profiles are stored, make the first one visible
                // (with no profile yet, the setting stays unset until one exists)
                if ((DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles == null) && (this.FormattingProfiles.Count > 0))
                {
                    // A first-time setup shows only the first profile by name.
                    DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles = new[] { this.FormattingProfiles.First().FormattingProfile.ObjectUuid };
                }

                // search the visible formatting profiles based on their IDs from the application settings
                this.VisibleFormattingProfiles =
                    (DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles ?? new Guid[0]).Select(
                        v => this.FormattingProfiles.FirstOrDefault(f => f.FormattingProfileConfiguration.ObjectUuid == v))
                        .Where(v => v != null).OrderBy(v => v.FormattingProfile.GetMember("APP_Name")).ToList();

                // if visible formatting profiles are set, but no visible formatting profile is found, then select the first profile
                if (
                    ((DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles != null) &&
                     (DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles.Count() > 0) &&
                     (this.VisibleFormattingProfiles.Count == 0)) && (this.FormattingProfiles.Count > 0))
                {
                    FormattingProfileContainer firstFormattingProfile = this.FormattingProfiles.First();

                    DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles = new[] { firstFormattingProfile.FormattingProfile.ObjectUuid };
                    this.VisibleFormattingProfiles = new[] { firstFormattingProfile }.ToList();
                    this.SelectedFormattingProfile = firstFormattingProfile;
                }

                // Keeps the selection among the visible profiles: a selection that is no longer
                // visible moves to the first visible profile, or to null when none is visible.
                if (this.SelectedFormattingProfile != null)
                {
                    if (this.VisibleFormattingProfiles.FirstOrDefault(
                        v => (v != null) && (this.SelectedFormattingProfile != null) &&
                            (v.FormattingProfileConfiguration.ObjectUuid == this.SelectedFormattingProfile.FormattingProfileConfiguration.ObjectUuid)) == null)
                    {
                        var formattingProfile = this.VisibleFormattingProfiles.FirstOrDefault();
                        if (formattingProfile != null)
                        {
                            this.SelectedFormattingProfile = formattingProfile;
                        }
                        else
                        {
                            this.SelectedFormattingProfile = null;
                        }
                    }
                }
                else if (this.VisibleFormattingProfiles.Count > 0)
                {
                    // With nothing selected, the saved ID is tried first among the visible
                    // profiles; if it is not found, the first visible profile is taken.
                    if (DaldaViaApplication.Current.ApplicationSettings.SelectedFormattingProfile != Guid.Empty)
                    {
                        this.SelectedFormattingProfile = this.VisibleFormattingProfiles.FirstOrDefault(v => v.FormattingProfile.ObjectUuid == DaldaViaApplication.Current.ApplicationSettings.SelectedFormattingProfile);
                    }

                    if (this.SelectedFormattingProfile == null)
                    {
                        this.SelectedFormattingProfile = this.VisibleFormattingProfiles.First();
                    }
                }

                // Update the key figures of the selected month
                if ((this.TimesheetCalendarViewModel != null) && (this.TimesheetCalendarViewModel.SelectedMonth != null))
                {
                    // Key figures of the current month depend on which profiles are visible, so
                    // they are recomputed after every rebuild.
                    this.TimesheetCalendarViewModel.SelectedMonth.UpdateKeyFigureValuesOfFormattingProfile();
                }
            }
        }

        /// <summary>
        /// Update the calendar, based on the display date and the selected date.
        /// </summary>
        private void UpdateCalendar()
        {
            // Both dates go to the calendar; DisplayDate selects the month and SelectedDate the
            // day.
            this.TimesheetCalendarViewModel.SelectDay(this.DisplayDate, this.SelectedDate);
        }

        /// <summary>
        /// Handles the PropertyChanged event of the TimesheetCalendarViewModel control.
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void TimesheetCalendarViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Day changes made in the calendar flow back into SelectedDate, whose equality check
            // stops the echo.
            if (e.PropertyName == "SelectedDay")
            {
                this.SelectedDate = this.TimesheetCalendarViewModel.SelectedDay;
            }
        }

        /// <summary>
        /// Opens the dialog to configure the formatting profile
        /// </summary>
        /// <param name="formattingProfile">The formatting profile to configure (can be null for a new profile).</param>
        /// <param name="formattingProfileConfiguration">The formatting profile configuration (optional, can be null).</param>
        private void OpenFormattingProfileDialog(EntityObject formattingProfile, FormattingProfileConfiguration formattingProfileConfiguration)
        {
            bool isNewFormattingProfile = false;

            // A new profile entity is created in the data context environment, owned by the
            // current user, with an empty configuration bound to the current connection.
            if (formattingProfile == null)
            {
                isNewFormattingProfile = true;
                formattingProfile = this.SelectedDataContextConnection.DataContext.Model.Entities["APP_FormattingProfile"].CreateEntityObject<EntityObject>(this.SelectedDataContextConnection.DataContext.Environment);
                formattingProfile.SetMember("APP_UserDetail", this.SelectedDataContextConnection.DataContext.Environment.CurrentUser);

                formattingProfileConfiguration = new FormattingProfileConfiguration() { SelectedDataContextConnection = this.SelectedDataContextConnection };
            }

            var view = new FormattingProfileView(formattingProfile, formattingProfileConfiguration, this.SelectedDataContextConnection);

            var modalWindow = new ModalWindow
            {
                Width = 650,
                Height = 550,
                Content = view,
                Title = Properties.Resources.FormattingProfile_HeaderTitle
            };

            // Blocks until the dialog closes; DialogResult is read afterwards.
            modalWindow.ShowDialog();

            // Only a new profile confirmed with DialogResult true is added to the visible list and
            // remembered for selection after the reload.
            if (isNewFormattingProfile)
            {
                var result = modalWindow.DialogResult;
                if (result.HasValue && result.Value)
                {
                    // show the new profile
                    var visibleProfileList = DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles.ToList();
                    visibleProfileList.Add(formattingProfile.ObjectUuid);
                    DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles = visibleProfileList.ToArray();
                    this.newSelectedFormattingProfile = formattingProfile.ObjectUuid;
                }
            }

            // The reload runs after every dialog, including a cancelled one.
            this.LoadFormattingProfiles();

            // LoadFormattingProfiles delivers its results through the dispatcher, so this lookup
            // searches the list as it was before the reload; a new profile is selected through
            // newSelectedFormattingProfile when the reload completes.
            var newResult = modalWindow.DialogResult;
            if (newResult.HasValue && newResult.Value)
            {
                // select the new profile
                FormattingProfileContainer container = this.FormattingProfiles.FirstOrDefault(f => f.FormattingProfile.ObjectUuid == formattingProfile.ObjectUuid);

                if (container != null)
                {
                    // The profile is made visible first, because the SelectedFormattingProfile
                    // setter rejects a profile that is not visible.
                    this.ShowFormattingProfile(container);
                    this.SelectFormattingProfile.Execute(container);
                }
            }
        }

        /// <summary>
        /// Shows the formatting profile.
        /// </summary>
        /// <param name="formattingProfileContainer">The formatting profile container.</param>
        private void ShowFormattingProfile(FormattingProfileContainer formattingProfileContainer)
        {
            if (formattingProfileContainer != null)
            {
                List<Guid> list = DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles.ToList();
                // The ID is added only if missing, so the stored list gains no duplicates; it is
                // written back and the visible list rebuilt either way.
                if (!DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles.Contains(formattingProfileContainer.FormattingProfileConfiguration.ObjectUuid))
                {
                    list.Add(formattingProfileContainer.FormattingProfileConfiguration.ObjectUuid);
                }

                DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles = list.ToArray();
                this.UpdateVisibleFormattingProfiles();
            }
        }

        /// <summary>
        /// Hides the formatting profile.
        /// </summary>
        /// <param name="formattingProfileContainer">The formatting profile container.</param>
        private void HideFormattingProfile(FormattingProfileContainer formattingProfileContainer)
        {
            if (formattingProfileContainer != null)
            {
                List<Guid> list = DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles.ToList();
                // List.Remove deletes the first matching ID; the visible list is then rebuilt,
                // which may move the selection.
                if (DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles.Contains(formattingProfileContainer.FormattingProfileConfiguration.ObjectUuid))
                {
                    list.Remove(formattingProfileContainer.FormattingProfileConfiguration.ObjectUuid);
                }

                DaldaViaApplication.Current.ApplicationSettings.VisibleFormattingProfiles = list.ToArray();
                this.UpdateVisibleFormattingProfiles();
            }
        }
        #endregion
    }
}
