/*
 * Drives the account setup wizard: each wizard page calls Validate with its own control type, and
 * the matching branch checks that page's input and sets Error on failure. The pages depend on each
 * other through shared state in this view model. The credentials page stores the account id. The
 * database file page creates the local database, sets serverContext, fills Devices and creates the
 * SyncManager. The device page fixes the device id and loads UserAccount. The signal data page
 * sets up the blob encryption key and starts the first sync, whose SyncFinished handler registers
 * a new device and marks the configuration finished.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.Install;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.RoutingService;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Sync;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Common.WCF;
using DaldaVia.UI.Shell.Properties;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Wizard;
using WebManagementService;

namespace DaldaVia.UI.Shell.Configuration
{
    /// <summary>
    /// NonShared makes MEF hand out a new instance for each import or GetExportedValue call, so the
    /// wizard state held in the fields below is not carried over between wizard runs.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class AccountConfigurationViewModel : WizardContentViewModel
    {
        #region Commands

        /// <summary>
        /// Stays null until the database file page has validated successfully. The signal data and
        /// sync pages dereference it, so they depend on that page having run first.
        /// </summary>
        public SyncManager SyncManager { get; private set; }
        public ICommand BrowseDatabaseFullFileNameCommand { get; private set; }
        /// <summary>
        /// Opens a dialog that can change the stored signal data key; the account is reloaded
        /// afterwards so SignalDataPasswordAlreadySet matches the server.
        /// </summary>
        public DelegateCommand ResetSignalDataPasswordCommand { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Set only in the SyncFinished handler, after the initial sync ends, whether it succeeded
        /// or not.
        /// </summary>
        public bool InitialConfigurationFinished { get; private set; }
        /// <summary>
        /// Set when the sync reports failure, or when the sync page finds no successful sync dated
        /// today.
        /// </summary>
        public bool InitialConfigurationFailed { get; private set; }

        private string userName;
        public string UserName
        {
            get { return userName; }
            set {
                // Changing the user name resets UserPasswordValid, so the new credentials count as
                // unchecked until the credentials page validates them again.
                if (userName != value)
                { 
                    userName = value;
                    OnPropertyChanged("UserName");
                    UserPasswordValid = false;
                }
            }
        }

        private IEnumerable<CultureInfo> cultures;
        /// <summary>
        /// Filled once in the constructor with all specific cultures, sorted by display name, for
        /// the culture picker.
        /// </summary>
        public IEnumerable<CultureInfo> Cultures
        {
            get
            {
                return cultures;
            }
            private set
            {
                cultures = value;
                OnPropertyChanged("Cultures");
            }
        }

        private CultureInfo selectedCulture;
        /// <summary>
        /// The chosen culture's Name is also written to the user's APP_CultureInfo in the data
        /// model once the database file page connects.
        /// </summary>
        public CultureInfo SelectedCulture
        {
            get
            {
                return selectedCulture;
            }
            set
            {
                selectedCulture = value;
                // The culture is applied immediately to the settings and to the current thread, so
                // resources shown later use it. A null value throws here.
                DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture = selectedCulture.ToString();
                Thread.CurrentThread.CurrentCulture = DaldaViaApplication.Current.ApplicationSettings.CurrentUICultureInfo;
                Thread.CurrentThread.CurrentUICulture = DaldaViaApplication.Current.ApplicationSettings.CurrentUICultureInfo;
                OnPropertyChanged("SelectedCulture");
            }
        }        

        private string password;
        /// <summary>
        /// Like UserName, a change clears UserPasswordValid; the value is later stored in the
        /// settings as ServicePassword.
        /// </summary>
        public string Password
        {
            get { return password; }
            set {
                if (password != value)
                { 
                    password = value;
                    OnPropertyChanged("Password");
                    UserPasswordValid = false;
                }
            }
        }

        private string newDeviceName;
        /// <summary>
        /// Defaults to the machine name. It is only used when IsNewDevice is true, and the device
        /// record carrying it is written only after the first sync succeeds.
        /// </summary>
        public string NewDeviceName
        {
            get { return newDeviceName; }
            set
            {
                if (newDeviceName != value)
                {
                    newDeviceName = value;
                    OnPropertyChanged("NewDeviceName");
                }
            }
        }

        private EntityObject selectedDevice;
        /// <summary>
        /// One of the entries in Devices; when IsNewDevice is false, its ObjectUuid becomes this
        /// client's DeviceId.
        /// </summary>
        public EntityObject SelectedDevice
        {
            get { return selectedDevice; }
            set
            {
                if (selectedDevice != value)
                {
                    selectedDevice = value;
                    OnPropertyChanged("SelectedDevice");
                }
            }
        }

        private bool isNewDevice;
        /// <summary>
        /// Chooses between registering a new device (true) and taking over an existing one from
        /// Devices (false); the device page checks and uses the matching input.
        /// </summary>
        public bool IsNewDevice
        {
            get { return isNewDevice; }
            set
            {
                if (isNewDevice != value)
                {
                    isNewDevice = value;
                    OnPropertyChanged("IsNewDevice");
                }
            }
        }

        /// <summary>
        /// Holds the devices of the current user's account. It is cleared and refilled on the UI
        /// thread each time the database file page connects successfully.
        /// </summary>
        public ObservableCollection<EntityObject> Devices { get; private set; }

        private string databaseFullFileName;
        /// <summary>
        /// Path of the local database file. It starts from IdentifierHelper.DatabaseFileName and
        /// can be replaced through the browse command.
        /// </summary>
        public string DatabaseFullFileName
        {
            get { return databaseFullFileName; }
            set
            {
                if (databaseFullFileName != value)
                {
                    databaseFullFileName = value;
                    OnPropertyChanged("DatabaseFullFileName");
                }
            }
        }

        /// <summary>
        /// True only after GetConnectionInformation accepted the current UserName and Password;
        /// editing either one sets it back to false.
        /// </summary>
        public bool UserPasswordValid { get; private set; }

        /// <summary>
        /// True when the account on the server already has a stored BlobEncryptionKey.
        /// RefreshUserAccount sets it, and the signal data page uses it to decide between
        /// decrypting the existing key and generating a new one.
        /// </summary>
        public bool SignalDataPasswordAlreadySet
        {
            get { return signalDataPasswordAlreadySet; }
            private set
            {
                signalDataPasswordAlreadySet = value;
                OnPropertyChanged("SignalDataPasswordAlreadySet");
            }
        }

        private string signalDataPassword;
        public string SignalDataPassword
        {
            get { return signalDataPassword; }
            set
            {
                signalDataPassword = value;
                OnPropertyChanged("SignalDataPassword");
            }
        }

        private string repeatedSignalDataPassword;
        public string RepeatedSignalDataPassword
        {
            get { return repeatedSignalDataPassword; }
            set
            {
                repeatedSignalDataPassword = value;
                OnPropertyChanged("RepeatedSignalDataPassword");
            }
        }

        /// <summary>
        /// Text form of the blob encryption key, produced by EncryptionHelper.StringFromKey after
        /// the signal data page succeeds.
        /// </summary>
        public string HumanReadableBlobEncryptionKey
        {
            get;
            private set;
        }

        private string error;
        /// <summary>
        /// Validate clears this at the start and each branch sets a resource message on failure.
        /// The device branch also reads it back to find out whether the confirmation was declined.
        /// </summary>
        public override string Error
        {
            get { return error; }
            set
            {
                error = value;
                this.OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// The account entity that holds Salt and BlobEncryptionKey. RefreshUserAccount loads it,
        /// and the signal data transaction reloads it.
        /// </summary>
        private EntityObject UserAccount { get; set; }
        /// <summary>
        /// Together with createdDatabaseFullFileName, lets the database file page validate again
        /// without tripping the "already exists" check on the file the wizard created itself. The
        /// paths are compared without regard to case, so Data\A.TIC and data\a.tic count as the
        /// same file.
        /// </summary>
        private bool DatabaseFileCreatedByWizard { get; set; }
        private string createdDatabaseFullFileName;
        private bool signalDataPasswordAlreadySet;
        /// <summary>
        /// Data context of the Sync connection, taken after InitializeDataContext succeeds. Device
        /// lookup, the reset dialog, RefreshUserAccount, the key transaction and the SyncFinished
        /// query all use it, so it must be set before they run.
        /// </summary>
        private DataContext serverContext;

        #endregion

        #region Indexers

        /// <summary>
        /// Returns an empty message for every column, so property-level validation never reports
        /// anything; all checks live in Validate.
        /// </summary>
        public override string this[string columnName]
        {
            get { return string.Empty; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets defaults for the device and database pages, builds both commands and picks the
        /// starting culture. Assigning SelectedCulture here also writes it to the settings and the
        /// current thread.
        /// </summary>
        public AccountConfigurationViewModel()
        {
            // Initial device properties
            NewDeviceName = Environment.MachineName;
            Devices = new ObservableCollection<EntityObject>();
            SelectedDevice = null;
            IsNewDevice = true;

            // Initialize database path properties
            DatabaseFileCreatedByWizard = false;
            DatabaseFullFileName = IdentifierHelper.DatabaseFileName;

            // Init commands
            BrowseDatabaseFullFileNameCommand = new DelegateCommand<object>(o => true, o =>
                {
                    // Use file dialog to select folder
                    SaveFileDialog fileDialog = new SaveFileDialog();
                    // The save dialog only picks a name and does not create the file. If the user
                    // picks an existing file, the database file page later reports it as already
                    // existing, unless the wizard created it.
                    fileDialog.FileName = DatabaseFullFileName;
                    fileDialog.CheckPathExists = true;
                    fileDialog.CreatePrompt = false;
                    fileDialog.DefaultExt = ".tic";
                    fileDialog.Filter = Resources.AccountConfigurationFileLocationControl_Filter;
                    fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    fileDialog.OverwritePrompt = true;

                    Nullable<bool> dialogResult = fileDialog.ShowDialog();
                    // ShowDialog returns a nullable bool; only an explicit true replaces the path,
                    // so cancelling keeps the previous one.
                    if (dialogResult == true)
                    {
                        // Set file name for database
                        DatabaseFullFileName = fileDialog.FileName;
                    }
                });

            // Init cultures and get selected default
            Cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures).OrderBy(c => c.DisplayName);
            // Picks the culture in three steps: first the one whose ToString matches the stored
            // setting, then the one matching the current culture's name, then the first entry of
            // the sorted list. For example, a stored neutral name such as "de" never matches a
            // specific culture, so the current culture is used instead.
            SelectedCulture = Cultures.FirstOrDefault(c => c.ToString() == DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture)
                ?? Cultures.FirstOrDefault(c => c.Name == CultureInfo.CurrentCulture.Name)
                ?? Cultures.First();

            // Signal data password
            ResetSignalDataPasswordCommand = new DelegateCommand(o => ResetSignalDataPassword());
        }        

        /// <summary>
        /// Hands serverContext to the reset dialog, so it only works after the database file page
        /// has connected. RefreshUserAccount is hooked to both the view model's Close event and the
        /// window's Closed event, so it can run twice.
        /// </summary>
        public void ResetSignalDataPassword()
        {
            ResetSignalDataPasswordDialog resetSignalDataPasswordDialog = CompositionCatalog.Current.GetExportedValue<ResetSignalDataPasswordDialog>();
            resetSignalDataPasswordDialog.ViewModel.DataContext = serverContext;
            resetSignalDataPasswordDialog.ViewModel.Close += (o, e) => { RefreshUserAccount(); };
            ModalWindow window = new ModalWindow()
            {
                Content = resetSignalDataPasswordDialog,
                Title = Resources.ResetSignalDataPassword_Title,
                Width = 600,
                MinWidth = 600
            };
            window.Closed += (o, e) => { RefreshUserAccount(); };
            // ShowDialog blocks until the modal window is closed, so the refresh handlers have
            // already run when this method returns.
            window.ShowDialog();
        }

        /// <summary>
        /// Validates the page identified by type. Only one branch runs per call, and a type that
        /// matches no branch leaves Error empty.
        /// </summary>
        public override void Validate(Type type)
        {
            // Reset validation error message
            Error = String.Empty;

            if (type == typeof(AccountConfigurationWelcomeControl))
            {
                // The security policies are set before the first service call of the wizard, which
                // follows right after.
                WCFHelper.SetSecurityPolicies();

                // CreateRoutingService prefers a composed IRoutingService export; otherwise it
                // builds a proxy from the current credentials. An unavailable status stops the
                // wizard on this page.
                IRoutingService routingService = CreateRoutingService();
                if (!routingService.GetStatus().IsAvailable)
                {
                    this.Error = Resources.AccountConfigurationUserPasswordControl_AuthenticationServiceUnreachable;
                    return;
                }
            }
            else if (type == typeof(AccountConfigurationUserPasswordControl))
            {
                IRoutingService routingService = CreateRoutingService();

                // Try to initially connect; throws exception if 
                // an invalid username is specified.
                try
                {
                    // Throws when the service rejects the credentials. On success, the account id
                    // is stored in the settings, where it is later used to create the database and
                    // configure its client.
                    ConnectionInformation connectionInformation = routingService.GetConnectionInformation(UserName, Password, false);
                    DaldaViaApplication.Current.ApplicationSettings.UserAccountId = connectionInformation.UserAccountId;

                    UserPasswordValid = true;
                }
                catch (EndpointNotFoundException e)
                {
                    Logger.Write(LogLevel.Exception, "Could not connect to management service: {0}", e.ToString());
                    Error = Resources.AccountConfigurationUserPasswordControl_AuthenticationServiceUnreachable;
                    UserPasswordValid = false;
                }
                catch (Exception e)
                {
                    Logger.Write(LogLevel.Exception, "Username or password are not valid: {0}", e.ToString());
                    Error = Resources.AccountConfigurationUserPasswordControl_InvalidUserNameOrPassword;
                    UserPasswordValid = false;
                }
            }
            else if (type == typeof(AccountConfigurationFileLocationControl))
            {
                try
                {
                    // Show warning if file already exists and was not created by wizard
                    if (File.Exists(DatabaseFullFileName) && !(DatabaseFileCreatedByWizard && String.Equals(DatabaseFullFileName, createdDatabaseFullFileName, StringComparison.OrdinalIgnoreCase)))
                    {
                        this.Error = Resources.AccountConfigurationFileLocationControl_DataBaseFileAlreadyExists;
                    }
                    else if (!ApplicationHelper.IsValidPath(DatabaseFullFileName))
                    {
                        this.Error = Resources.AccountConfigurationFileLocationControl_DataBaseFileInvalidPath;
                    }
                    else
                    {
                        // Workaround for error: Network path is not accessible.
                        WorkInProgress = true;
                        // All initialized connections are disposed and the list is emptied, so the
                        // new file does not reuse contexts opened on another database. After
                        // InitializeDataContext, the Sync connection is read from this list again.
                        DataContextConnections.Current.Where(d => d.Initialized).ToList().ForEach(dcc =>
                        {
                            dcc.DataContext.Dispose();
                        });
                        DataContextConnections.Current.Clear();

                        // Create directory if not yet existing.
                        String directory = Path.GetDirectoryName(DatabaseFullFileName);
                        if (!Directory.Exists(directory))
                        {
                            // CreateDirectory also creates any missing parent folders. IO errors
                            // land in the general catch at the end of this branch as an "invalid
                            // folder" message.
                            Directory.CreateDirectory(directory);
                        }

                        // These values are stored before the steps below, which read
                        // ClientConnectionString, the schema and the account id from the same
                        // settings object.
                        DaldaViaApplication.Current.ApplicationSettings.ServiceUser = UserName;
                        DaldaViaApplication.Current.ApplicationSettings.ServicePassword = Password;
                        DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename = DatabaseFullFileName;

                        // Database will be created by wizard if it doesn't yet exist
                        if (!File.Exists(DatabaseFullFileName))
                        {
                            try
                            {
                                // Create database
                                SqlCompactDbClient.CreateDatabase(DaldaViaApplication.Current.ApplicationSettings.ClientConnectionString, DaldaViaApplication.Current.ApplicationSettings.UserAccountId);

                                // Install missing system objects
                                DataContextSettings settings = new DataContextSettings()
                                {
                                    DbClientSettings = new DbClientSettings()
                                    {
                                        ConnectionString = DaldaViaApplication.Current.ApplicationSettings.ClientConnectionString,
                                        ProviderName = "System.Data.SqlServerCe.4.0",
                                        TenantSchema = DaldaViaApplication.Current.ApplicationSettings.ServerDatabaseSchema,
                                        InstallMissingSystemObjects = true,
                                        UserAccountId = DaldaViaApplication.Current.ApplicationSettings.UserAccountId
                                    },
                                    InstallMissingSystemEntities = true,
                                    DataContextType = DataContextType.Configuration,
                                    PerformVersionCheck = false
                                };
                                // This context exists only to install system objects, entities and
                                // features into the new file, with the version check disabled. It
                                // is disposed before the normal data contexts are opened.
                                using (var context = DataContext.Create(settings))
                                {
                                    // Falls back to "en" when the application has no data model
                                    // language, and uses the same language for installation and
                                    // feature lookup.
                                    string dataModelLanguage = DaldaViaApplication.Current.DataModelLanguage ?? "en";
                                    InstallationManager installationManager = InstallationManager.Create(context, null, dataModelLanguage);
                                    if (UpdateCoordinator.FeatureCheckRequired())
                                    {
                                        // Features are activated and installed only when
                                        // UpdateCoordinator says a feature check is required.
                                        installationManager.ActivateAndInstallFeatures(UpdateCoordinator.GetFeatures(dataModelLanguage).ToArray(), ComponentInstallationOptions.None);
                                    }
                                }
                                // This is set only after the database and its system objects were
                                // created without an exception. If creation fails, the partial
                                // file is removed and the method returns early.
                                DatabaseFileCreatedByWizard = true;
                                createdDatabaseFullFileName = DatabaseFullFileName;
                            }
                            catch (Exception ex)
                            {
                                // On failure the message is shown, any partly written file is
                                // deleted (a failed delete is only logged) and the page stops.
                                // DatabaseFileCreatedByWizard stays false, so the next attempt
                                // creates the file again.
                                Error = ex.Message;
                                Logger.Write(LogLevel.Exception, "message: {0} exception: {1}", ex.Message, ex);
                                try
                                {
                                    if (File.Exists(DatabaseFullFileName))
                                    {
                                        File.Delete(DatabaseFullFileName);
                                    }
                                }
                                catch (Exception deleteException)
                                {
                                    Logger.Write(LogLevel.Exception, "Could not remove database file: {0}", deleteException);
                                }
                                WorkInProgress = false;
                                return;
                            }
                        }

                        // Initialize the Data Context to see if it works.
                        try
                        {
                            // A false result is logged as a cancelled update and the application
                            // shuts down with exit code -1.
                            if (DaldaViaApplication.Current.InitializeDataContext(true, true, true))
                            {
                                // First throws when no Sync connection exists. That exception
                                // lands in the catch below and shows the "no connection" message.
                                DataContextConnection connection = DataContextConnections.Current.First(ddc => ddc.ConnectionType == ConnectionType.Sync);
                                serverContext = connection.DataContext;

                                // Check user
                                if (serverContext.Environment == null || serverContext.Environment.CurrentUser == null)
                                {
                                    Logger.Write(LogLevel.Exception, "AccountConfigurationWizard: Invalid Environment.CurrentUser ({0}).", serverContext.Environment == null);

                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        Application.Current.Shutdown(-1);
                                    }));
                                    return;
                                }
                                // Syncs the user's culture only when the data model has the
                                // APP_CultureInfo relation. Example: the stored culture is "en-US"
                                // and the wizard chose "de-DE", so the "de-DE" row is looked up
                                // and saved on the user. If that row does not exist, the mismatch
                                // is only logged.
                                if (serverContext.Environment.CurrentUser.Entity.Relations.Contains("APP_CultureInfo"))
                                { 
                                    EntityObject userCulture = serverContext.Environment.CurrentUser.GetMember("APP_CultureInfo") as EntityObject;
                                    if ((userCulture == null) || ((String)userCulture.GetMember("APP_CultureInfoName")) != SelectedCulture.Name)
                                    {
                                        QueryParameter[] parameters = { new QueryParameter("@CultureName", SelectedCulture.Name) };
                                        EntityObject newUserCulture = serverContext.SelectSingle("From C In APP_CultureInfo Where C.APP_CultureInfoName = @CultureName Select C", parameters);
                                        if (newUserCulture == null)
                                        {
                                            // We undertook in the invitation to switch to a new culture, but the selected
                                            // culture is not part of the data model.
                                            Logger.Write(LogLevel.Exception, "AccountConfigurationWizard: Could not assign requested culture {0}.", SelectedCulture.Name);
                                        }
                                        else
                                        {
                                            serverContext.Environment.CurrentUser.SetMember("APP_CultureInfo", newUserCulture);
                                            serverContext.SaveObject(serverContext.Environment.CurrentUser);
                                        }
                                    }
                                }

                                // Devices is bound to the UI, so it is refilled on the dispatcher
                                // thread with every device whose UserAccount matches the current
                                // user's account UUID.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    Devices.Clear();
                                    Guid userAccountUuid = ((EntityObject)serverContext.Environment.CurrentUser.GetMember("UserAccount")).ObjectUuid;
                                    QueryParameter[] parameters = { new QueryParameter("@UserAccountUuid", userAccountUuid) };
                                    serverContext.Select("From D In Device Where D.UserAccount.UserAccountUuid = @UserAccountUuid Select D", parameters).ToList().ForEach(d => Devices.Add(d));
                                }));
                            }
                            else
                            {
                                Logger.Write(LogLevel.Exception, "AccountConfigurationWizard: Could not initialize data contexts (cancelled update).");

                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    Application.Current.Shutdown(-1);
                                }));
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Write(LogLevel.Exception, "AccountConfigurationWizard: Could not initialize data contexts: {0}\r\n{1}", e.Message, e.ToString());
                            this.Error = Resources.AccountConfigurationFileLocationControl_NoConnection;
                            WorkInProgress = false;
                            return;
                        }

                        // Change UI thread for further modifications
                        Dispatcher.Invoke(new Action(() => 
                        {
                            SyncManager = new SyncManager();
                            SyncManager.SyncFinished += SyncManager_SyncFinished;

                            WorkInProgress = false;
                        }));
                    }
                }
                catch (CommunicationException ce)
                {
                    // Communication failures show the "no connection" message; any other exception
                    // in this branch, including IO errors, is reported as an invalid folder.
                    Logger.Write(LogLevel.Exception, "Error while validating AccountConfigurationFileLocationControl: {0}", ce);
                    this.Error = Resources.AccountConfigurationFileLocationControl_NoConnection;
                    WorkInProgress = false;
                }
                catch (Exception e)
                {
                    Logger.Write(LogLevel.Exception, "Error while validating AccountConfigurationFileLocationControl: {0}", e);
                    this.Error = Resources.AccountConfigurationFileLocationControl_InvalidFolder;
                    WorkInProgress = false;
                }
            }
            else if (type == typeof(AccountConfigurationDeviceControl))
            {
                // Check input
                if (IsNewDevice && String.IsNullOrEmpty(NewDeviceName))
                {
                    // The checks run in order and stop at the first failure: a missing name or
                    // selection, then a duplicate name.
                    Error = Resources.AccountConfigurationDeviceControl_EnterNameOrChooseExisting;
                    return;
                }
                if (!IsNewDevice && SelectedDevice == null)
                {
                    Error = Resources.AccountConfigurationDeviceControl_EnterNameOrChooseExisting;
                    return;
                }
                // The name comparison is exact and case-sensitive: an existing "PC1" blocks a new
                // "PC1" but not "pc1".
                if (IsNewDevice && Devices.Count(d => d.GetMember("DeviceName").ToString() == NewDeviceName) > 0)
                {
                    Error = Resources.AccountConfigurationDeviceControl_DeviceAlreadyExists;
                    return;
                }
                // Taking over an existing device needs explicit confirmation, because its id is
                // reused below and its active sync client is deprecated.
                if (!IsNewDevice)
                {
                    // The confirmation runs on the UI thread. A nested frame waits until Closed
                    // has fired before confirmed is read.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        bool confirmed = false;
                        System.Windows.Threading.DispatcherFrame frame = new System.Windows.Threading.DispatcherFrame();
                        // Confirm does not block by itself; PushFrame runs a nested message loop
                        // until the Closed callback stops the frame. Closing the dialog without a
                        // choice leaves DialogResult null, which counts as not confirmed.
                        RadWindow.Confirm(new DialogParameters()
                            {
                                Header = Resources.AccountConfigurationDeviceControl_ChooseDeviceConfirmTitle,
                                Content = Resources.AccountConfigurationDeviceControl_ChooseDeviceConfirm,
                                Closed = (s, e) => { confirmed = e.DialogResult.HasValue && e.DialogResult.Value; frame.Continue = false; }
                            });
                        System.Windows.Threading.Dispatcher.PushFrame(frame);
                        if (!confirmed)
                        {
                            Error = Resources.AccountConfigurationDeviceControl_ChooseDeviceError;
                        }
                    }));
                    // Dispatcher.Invoke is synchronous, so Error already holds the outcome of the
                    // confirmation when it is checked here.
                    if (!String.IsNullOrEmpty(Error))
                    {
                        return;
                    }
                }

                WorkInProgress = true;

                // Set device id
                if (IsNewDevice)
                {
                    // A new device gets a fresh GUID now, but its SYS_Device record is only
                    // created after the first sync succeeds.
                    DaldaViaApplication.Current.ApplicationSettings.DeviceId = Guid.NewGuid();
                }
                else
                {
                    DaldaViaApplication.Current.ApplicationSettings.DeviceId = SelectedDevice.ObjectUuid;
                    // If the chosen device still has an active sync client, the server deprecates
                    // it before this installation takes over its id; this is written to the audit
                    // log.
                    SyncClient syncClient = serverContext.DbClient.GetActiveSyncClient(DaldaViaApplication.Current.ApplicationSettings.DeviceId);
                    if (syncClient != null)
                    {
                        Logger.Write(LogLevel.Audit, "Deprecating device {0} during initial configuration.", DaldaViaApplication.Current.ApplicationSettings.DeviceId);
                        serverContext.DbClient.DeprecateDevice(DaldaViaApplication.Current.ApplicationSettings.DeviceId);
                    }
                }
                // SelectedDeviceId is set to the same id, and Save persists both values together
                // with the earlier settings.
                DaldaViaApplication.Current.ApplicationSettings.SelectedDeviceId = DaldaViaApplication.Current.ApplicationSettings.DeviceId;
                DaldaViaApplication.Current.ApplicationSettings.Save();

                // Refresh local account part
                RefreshUserAccount();

                WorkInProgress = false;
            }
            else if (type == typeof(AccountConfigurationSignalData))
            {
                // Retrieve existing key or generate new key
                byte[] blobEncryptionKey = null;

                // A null password, or an empty new one, means "enter password" and a null
                // repetition means "repeat password".
                if (SignalDataPassword != null && (SignalDataPassword.Length > 0 || SignalDataPasswordAlreadySet))
                {
                    // Example: with a stored key, the typed password is combined with the stored
                    // salt to derive the protection key. If deriving or decrypting throws, the
                    // page shows "incorrect password". With no stored key, "abc" repeated as "abc"
                    // passes on to generation, while "abd" gives "different passwords".
                    if (SignalDataPasswordAlreadySet)
                    {
                        byte[] salt = (byte[])UserAccount.GetMember("Salt");
                        byte[] blobEncryptionKeyProtected = (byte[])UserAccount.GetMember("BlobEncryptionKey");
                        try
                        {
                            byte[] blobEncryptionKeyProtectionKey = EncryptionHelper.DeriveKey(SignalDataPassword, salt);
                            byte[] existingBlobEncryptionKey = EncryptionHelper.Decrypt(blobEncryptionKeyProtected, blobEncryptionKeyProtectionKey);
                            // Only the protection key is kept in the settings; the decrypted blob
                            // key stays in memory until it is handed to the DbClient below.
                            DaldaViaApplication.Current.ApplicationSettings.BlobEncryptionKeyProtectionKey = blobEncryptionKeyProtectionKey;
                            blobEncryptionKey = existingBlobEncryptionKey;
                        }
                        catch (Exception)
                        {
                            Error = Resources.AccountConfigurationSignalData_IncorrectPassword;
                        }
                    }
                    else if (RepeatedSignalDataPassword != null)
                    {
                        if (!SignalDataPassword.Equals(RepeatedSignalDataPassword))
                        {
                            Error = Resources.AccountConfigurationSignalData_DifferentPasswords;
                        }
                    }
                    else
                    {
                        Error = Resources.AccountConfigurationSignalData_RepeatPassword;
                    }
                }
                else
                {
                    Error = Resources.AccountConfigurationSignalData_EnterPassword;
                }

                // A new key is generated only when no error is recorded and the account had no
                // stored key. The generated key is encrypted with a key derived from the password
                // and a fresh salt.
                if (!HasError && !SignalDataPasswordAlreadySet)
                {
                    byte[] generatedBlobEncryptionKey = EncryptionHelper.GenerateKey();
                    byte[] salt = EncryptionHelper.GenerateSalt();
                    byte[] blobEncryptionKeyProtectionKey = EncryptionHelper.DeriveKey(SignalDataPassword, salt);
                    byte[] generatedBlobEncryptionKeyProtected = EncryptionHelper.Encrypt(generatedBlobEncryptionKey, blobEncryptionKeyProtectionKey);

                    // Avoid race condition modifying blob encryption key
                    QueryParameter[] parameters = { new QueryParameter("@Username", DaldaViaApplication.Current.ApplicationSettings.ServiceUser) };
                    try
                    {
                        // The account is reloaded inside a transaction, so a key stored by another
                        // client after RefreshUserAccount is noticed before anything is written.
                        serverContext.DbClient.BeginTransaction();
                        UserAccount = (EntityObject)serverContext.SelectSingle("From U In UserDetail Where U.Username = @Username Select New With { U.UserAccount }", parameters).GetMember("UserAccount");
                        if (UserAccount.GetMember("BlobEncryptionKey") != null)
                        {
                            // The blob encryption key may have been set by another client in the meantime
                            try
                            {
                                // If another client stored a key in the meantime, the typed
                                // password is tried on that key. On success, that key is adopted
                                // and the transaction is rolled back because nothing was written;
                                // on failure, the page shows "key already exists".
                                byte[] existingBlobEncryptionKeyProtectionKey = EncryptionHelper.DeriveKey(SignalDataPassword, (byte[])UserAccount.GetMember("Salt"));
                                byte[] existingBlobEncryptionKey = EncryptionHelper.Decrypt((byte[])UserAccount.GetMember("BlobEncryptionKey"), existingBlobEncryptionKeyProtectionKey);
                                DaldaViaApplication.Current.ApplicationSettings.BlobEncryptionKeyProtectionKey = existingBlobEncryptionKeyProtectionKey;
                                blobEncryptionKey = existingBlobEncryptionKey;
                                serverContext.DbClient.TryRollbackTransaction();
                            }
                            catch (Exception)
                            {
                                serverContext.DbClient.TryRollbackTransaction();
                                Error = Resources.AccountConfigurationSignalData_KeyAlreadyExists;
                            }
                        }
                        else
                        {
                            // Update server
                            UserAccount.SetMember("Salt", salt);
                            UserAccount.SetMember("BlobEncryptionKey", generatedBlobEncryptionKeyProtected);

                            serverContext.SaveObject(UserAccount);
                            serverContext.DbClient.TryCommitTransaction();

                            DaldaViaApplication.Current.ApplicationSettings.BlobEncryptionKeyProtectionKey = blobEncryptionKeyProtectionKey;
                            blobEncryptionKey = generatedBlobEncryptionKey;
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure in the transaction rolls it back and shows the generic
                        // unexpected-error message, so no half-written key remains.
                        serverContext.DbClient.TryRollbackTransaction();
                        Error = Resources.AccountConfiguration_UnexpectedError;
                    }
                }

                if (!HasError)
                {
                    // Unprotect signal data encryption key
                    DataContextConnections.Default.DataContext.DbClient.BlobEncryptionKey = blobEncryptionKey;
                    HumanReadableBlobEncryptionKey = EncryptionHelper.StringFromKey(blobEncryptionKey);

                    // StartupBehaviorConfigured is recorded only when EnableAutorun returns true;
                    // the settings are saved in either case.
                    if (MagicKeyHelper.EnableAutorun(IdentifierHelper.SignalTrackerKey, ProcessHelper.SignalTrackerCall))
                    {
                        DaldaViaApplication.Current.ApplicationSettings.StartupBehaviorConfigured = true;
                    }
                    DaldaViaApplication.Current.ApplicationSettings.Save();

                    // Start initial sync.
                    SyncManager.SyncAsync(UserAccount.ObjectUuid, true);
                    WorkInProgress = true;
                }
            }
            else if (type == typeof(AccountConfigurationSyncControl))
            {
                try
                {
                    // Example: if the last successful sync is dated yesterday, configuration is
                    // marked failed. Any exception here, such as a SyncManager that was never
                    // created, also counts as failure.
                    if (SyncManager.LastSuccessfulSync.Date != DateTime.Today)
                    {
                        InitialConfigurationFailed = true;
                    }
                }
                catch (Exception)
                {
                    InitialConfigurationFailed = true;
                }
            }
        }

        /// <summary>
        /// Needs serverContext and the ServiceUser stored by the database file page. It reloads the
        /// account through the user's UserDetail and sets SignalDataPasswordAlreadySet from whether
        /// a key is stored.
        /// </summary>
        private void RefreshUserAccount()
        {
            // Retrieve UserAccount object and check whether signal data password has already been set
            QueryParameter[] parameters = { new QueryParameter("@Username", DaldaViaApplication.Current.ApplicationSettings.ServiceUser) };
            UserAccount = (EntityObject)serverContext.SelectSingle("From U In UserDetail Where U.Username = @Username Select New With { U.UserAccount }", parameters).GetMember("UserAccount");
            SignalDataPasswordAlreadySet = UserAccount.GetMember("BlobEncryptionKey") != null;
        }

        /// <summary>
        /// Runs on whichever thread raises SyncFinished. Database work happens directly, and UI
        /// state is changed only through the dispatcher.
        /// </summary>
        private void SyncManager_SyncFinished(object sender, SyncFinishedEventArgs e)
        {
            // Create new device
            if (e.Successful && IsNewDevice)
            {
                QueryParameter[] parameters = { new QueryParameter("@Username", DaldaViaApplication.Current.ApplicationSettings.ServiceUser) };
                // The query returns only the account UUID, which is all the new device record
                // needs.
                EntityObject userDetail = serverContext.SelectSingle("From U In UserDetail Where U.Username = @Username Select New With { .UserAccountUuid = U.UserAccount.UserAccountUuid }", parameters);

                // The device is created with the DeviceId chosen on the device page as its id,
                // then marked new and saved through the default data context.
                EntityObject device = DataContextConnections.Default.DataContext.Model.Entities["SYS_Device"].CreateEntityObject<EntityObject>(DaldaViaApplication.Current.ApplicationSettings.DeviceId, null);
                device.SetMember("DeviceName", NewDeviceName);
                device.SetMember("UserAccount", (Guid)userDetail.GetMember("UserAccountUuid"));
                device.MarkAsNew();

                DataContextConnections.Default.DataContext.SaveObject(device);
            }

            // Must switch to GUI thread because WorkInProgress influences the GUI
            Dispatcher.Invoke(new Action(() => 
            {
                // A failed sync marks configuration as failed and alerts the user. In every case
                // the wizard is marked finished and WorkInProgress is cleared, with an explicit
                // change notification.
                if (!e.Successful)
                {
                    InitialConfigurationFailed = true;
                    RadWindow.Alert("An error occurred during sync, please consult the log and retry initial account configuration");
                }
                WorkInProgress = false;
                InitialConfigurationFinished = true;
                OnPropertyChanged("WorkInProgress");
            }));
        }

        private IRoutingService CreateRoutingService()
        {
            // A composed IRoutingService export takes priority. When none is registered, a proxy
            // is built from the credentials currently typed in.
            var managementServiceProxies = CompositionCatalog.Current.GetExports<IRoutingService>();

            if (managementServiceProxies.Count() > 0)
            {
                return managementServiceProxies.First().Value;
            }

            // The proxy uses the endpoint name from the settings. When the service asks for new
            // credentials, it calls the application's ChangePasswordFunction.
            var managementServiceProxy = ManagementServiceProxy.Create(UserName, Password, DaldaViaApplication.Current.ApplicationSettings.ServiceEndpointName, null);
            managementServiceProxy.ChangeCredentialsFunction = r => DaldaViaApplication.Current.ChangePasswordFunction(r);

            return managementServiceProxy;
        }

        #endregion
    }
}
