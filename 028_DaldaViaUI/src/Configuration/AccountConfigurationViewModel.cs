/*
 * Runs the initial account configuration wizard. Each call to Validate(Type) checks and carries
 * out the step for one wizard page, chosen by the page's control type. Expected problems are
 * reported through Error, while anything a step does not handle is logged and rethrown. The steps
 * build on one another. The user-password step stores the account id. The file-location step
 * creates the local database, opens client and server data contexts, keeps the server context and
 * creates the SyncManager, and the device and signal-data steps then use that context and manager.
 * The signal-data step starts a sync, and SyncManager_SyncFinished creates a requested device and
 * sets the finished and failed flags on the UI thread. Most results go to the shared application
 * settings, which later steps read back.
 */
namespace DaldaVia.UI.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.ServiceModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using Common;
    using Common.Commands;
    using DaldaVia.Common;
    using DaldaVia.Data;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.Data.RoutingService;
    using DaldaVia.UI.Common.Version;
    using DaldaVia.UI.Common.WCF;
    using DaldaVia.Windows.Controls;
    using DaldaVia.Windows.Controls.Wizard;
    using Telerik.Windows.Controls;
    using Environment = System.Environment;

    /// <summary>
    /// Wizard to create a database file etc.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class AccountConfigurationViewModel : WizardContentViewModel
    {
        /// <summary>
        /// Defines the user´s name.
        /// </summary>
        private string userName;

        /// <summary>
        /// Defines the user´s password.
        /// </summary>
        private string password;

        /// <summary>
        /// Defines name of the database file.
        /// </summary>
        private string databaseFullFileName;

        /// <summary>
        /// Defines the full path of the database file created within this wizard.
        /// </summary>
        private string createdDatabaseFullFileName;

        /// <summary>
        /// Defines the name of a new device that should be created.
        /// </summary>
        private string newDeviceName;

        /// <summary>
        /// Defines the selected device.
        /// </summary>
        private EntityObject selectedDevice;

        /// <summary>
        /// Defines the current error.
        /// </summary>
        private string error;

        /// <summary>
        /// Defines whether the initial configuration is finished.
        /// </summary>
        private bool initialConfigurationFinished;

        /// <summary>
        /// Defines whether the initial configuration failed.
        /// </summary>
        private bool initialConfigurationFailed;

        /// <summary>
        /// Defines whether a new device should be created.
        /// </summary>
        private bool isNewDevice;

        /// <summary>
        /// Defines the data context (server side).
        /// </summary>
        private DataContext serverContext;

        /// <summary>
        /// Defines the signal data password.
        /// </summary>
        private string signalDataPassword;

        /// <summary>
        /// Defines the repeat of the signal data password.
        /// </summary>
        private string repeatedSignalDataPassword;

        /// <summary>
        /// Defines whether the signal data password is already defined.
        /// </summary>
        private bool signalDataPasswordAlreadySet;

        /// <summary>
        /// List of available cultures.
        /// </summary>
        private IEnumerable<CultureInfo> cultures;

        /// <summary>
        /// Selected culture.
        /// </summary>
        private CultureInfo selectedCulture;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountConfigurationViewModel"/> class.
        /// </summary>
        public AccountConfigurationViewModel()
        {
            // A new device named after this machine is the default choice, so a first-time user
            // can pass the device page without typing. With IsNewDevice true, the device entity
            // itself is only created after a successful sync in SyncManager_SyncFinished.
            this.NewDeviceName = Environment.MachineName;
            this.Devices = new ObservableCollection<EntityObject>();
            this.SelectedDevice = null;
            this.IsNewDevice = true;

            // Stays false until the file-location step creates the database itself. Together with
            // createdDatabaseFullFileName, it lets that step accept its own file when the page is
            // validated again.
            this.DatabaseFileCreatedByWizard = false;

            // Starts from the default path in IdentifierHelper. The browse command or the bound
            // input can replace it before the file-location step checks it.
            this.DatabaseFullFileName = IdentifierHelper.DatabaseFileName;
            // The can-execute delegate always returns true, so browsing is never disabled.
            this.BrowseDatabaseFullFileNameCommand = new DelegateCommand<object>(
                o => true,
                o =>
                 {
                     // The dialog starts from the current path, defaults to the .tic extension and
                     // asks before overwriting. Nothing is written here. The file is only created
                     // by the file-location step, which rejects any existing file not created by
                     // this wizard.
                     var dialog = new Microsoft.Win32.SaveFileDialog
                                      {
                                          FileName = this.DatabaseFullFileName,
                                          CheckPathExists = true,
                                          CreatePrompt = false,
                                          DefaultExt = ".tic",
                                          Filter = Properties.Resources.AccountConfigurationFileLocationControl_Filter,
                                          InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                                          OverwritePrompt = true
                                      };
                     var result = dialog.ShowDialog();
                     // ShowDialog returns a nullable bool, and only an explicit true changes the
                     // path. Cancelling or closing the dialog keeps the previous value.
                     if (result.HasValue && result.Value)
                     {
                         this.DatabaseFullFileName = dialog.FileName;
                     }
                 });

            // GetCultures runs once, but OrderBy is deferred, so the array is sorted again on each
            // enumeration of Cultures. The CultureInfo instances stay the same, which lets the
            // file-location step pick its fallback from this same sequence.
            this.Cultures =
                CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                           .OrderBy(c => c.DisplayName);
            // Preselects the culture already stored in the settings. If none matches, the current
            // culture or else the first one is taken, as the SelectedCulture setter throws on null.
            this.SelectedCulture = this.Cultures.FirstOrDefault(
                c =>
                c.ToString() == DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture)
                ?? this.Cultures.FirstOrDefault(c => c.Name == CultureInfo.CurrentCulture.Name)
                ?? this.Cultures.First();

            // The command opens the reset dialog, which is handed serverContext, so it needs the
            // file-location step to have run first.
            this.ResetSignalDataPasswordCommand = new DelegateCommand(o => this.ResetSignalDataPassword());
        }

        /// <summary>
        /// Gets the sync provider.
        /// </summary>
        public SyncManager SyncManager { get; private set; }

        /// <summary>
        /// Gets the command to browse for a database file path.
        /// </summary>
        public ICommand BrowseDatabaseFullFileNameCommand { get; private set; }

        /// <summary>
        /// Gets the command to reset the signal data password.
        /// </summary>
        public DelegateCommand ResetSignalDataPasswordCommand { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the initial configuration is finished.
        /// </summary>
        public bool InitialConfigurationFinished
        {
            // Set only by SyncManager_SyncFinished, and set there after a failed sync as well. A
            // caller must also read InitialConfigurationFailed to tell success from failure. The
            // setter raises no PropertyChanged.
            get
            {
                return this.initialConfigurationFinished;
            }

            private set
            {
                this.initialConfigurationFinished = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the initial configuration failed.
        /// </summary>
        public bool InitialConfigurationFailed
        {
            // True after an unsuccessful sync, or when the sync page's validation finds no
            // successful sync dated today. That validation writes the field directly.
            get
            {
                return this.initialConfigurationFailed;
            }

            private set
            {
                this.initialConfigurationFailed = value;
            }
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName
        {
            get
            {
                return this.userName;
            }

            // Any real change clears UserPasswordValid, so credentials checked earlier count as
            // valid only after the user-password page validates them again. Assigning the same
            // value keeps the flag.
            set
            {
                if (this.userName != value)
                {
                    this.userName = value;
                    this.OnPropertyChanged("UserName");

                    this.UserPasswordValid = false;
                }
            }
        }

        /// <summary>
        /// Gets the available cultures.
        /// </summary>
        public IEnumerable<CultureInfo> Cultures
        {
            get
            {
                return this.cultures;
            }

            private set
            {
                this.cultures = value;
                this.OnPropertyChanged("Cultures");
            }
        }

        /// <summary>
        /// Gets or sets the selected culture.
        /// </summary>
        public CultureInfo SelectedCulture
        {
            get
            {
                return this.selectedCulture;
            }

            // Stores the choice in the application settings, then reads CurrentUICultureInfo back
            // from those settings for the thread. Both CurrentCulture and CurrentUICulture change,
            // so formatting and resource lookup switch together.
            set
            {
                this.selectedCulture = value;
                DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture = this.selectedCulture.ToString();
                System.Threading.Thread.CurrentThread.CurrentCulture =
                    DaldaViaApplication.Current.ApplicationSettings.CurrentUICultureInfo;
                System.Threading.Thread.CurrentThread.CurrentUICulture =
                    DaldaViaApplication.Current.ApplicationSettings.CurrentUICultureInfo;
                this.OnPropertyChanged("SelectedCulture");
            }
        }

        /// <summary>
        /// Gets or sets the user password.
        /// </summary>
        public string Password
        {
            get
            {
                return this.password;
            }

            // As with UserName, a change clears UserPasswordValid. The value is also read by
            // CreateRoutingService and copied to the settings as ServicePassword in the
            // file-location step.
            set
            {
                if (this.password != value)
                {
                    this.password = value;
                    this.OnPropertyChanged("Password");

                    this.UserPasswordValid = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the new device´s name.
        /// </summary>
        public string NewDeviceName
        {
            get
            {
                return this.newDeviceName;
            }

            set
            {
                if (this.newDeviceName != value)
                {
                    this.newDeviceName = value;
                    this.OnPropertyChanged("NewDeviceName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the device to use (selected).
        /// </summary>
        public EntityObject SelectedDevice
        {
            get
            {
                return this.selectedDevice;
            }

            // Only used when IsNewDevice is false. The device step then takes this entity's
            // ObjectUuid as DeviceId.
            set
            {
                if (this.selectedDevice != value)
                {
                    this.selectedDevice = value;
                    this.OnPropertyChanged("SelectedDevice");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a new device should be created.
        /// </summary>
        public bool IsNewDevice
        {
            get
            {
                return this.isNewDevice;
            }

            // Chooses between the two branches of the device page. It is read again in
            // SyncManager_SyncFinished to decide whether a device entity is created after the
            // sync.
            set
            {
                if (this.isNewDevice != value)
                {
                    this.isNewDevice = value;
                    this.OnPropertyChanged("IsNewDevice");
                }
            }
        }

        /// <summary>
        /// Gets all devices belonging to the user.
        /// </summary>
        public ObservableCollection<EntityObject> Devices { get; private set; }

        /// <summary>
        /// Gets or sets the name of the database file (full path).
        /// </summary>
        public string DatabaseFullFileName
        {
            get
            {
                return this.databaseFullFileName;
            }

            // Change detection here is ordinal and case-sensitive, while the file-location step
            // compares this path with the created one ignoring case.
            set
            {
                if (this.databaseFullFileName != value)
                {
                    this.databaseFullFileName = value;
                    this.OnPropertyChanged("DatabaseFullFileName");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user name/password combination is valid.
        /// </summary>
        public bool UserPasswordValid { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the signal data password is already set.
        /// </summary>
        public bool SignalDataPasswordAlreadySet
        {
            get
            {
                return this.signalDataPasswordAlreadySet;
            }

            // Set by RefreshUserAccount from whether the account holds a BlobEncryptionKey. It
            // decides whether the signal-data step unlocks the stored key or creates a new one.
            private set
            {
                this.signalDataPasswordAlreadySet = value;
                this.OnPropertyChanged("SignalDataPasswordAlreadySet");
            }
        }

        /// <summary>
        /// Gets or sets the signal data password.
        /// </summary>
        public string SignalDataPassword
        {
            get
            {
                return this.signalDataPassword;
            }

            set
            {
                this.signalDataPassword = value;
                this.OnPropertyChanged("SignalDataPassword");
            }
        }

        /// <summary>
        /// Gets or sets the repeated signal data password.
        /// </summary>
        public string RepeatedSignalDataPassword
        {
            get
            {
                return this.repeatedSignalDataPassword;
            }

            set
            {
                this.repeatedSignalDataPassword = value;
                this.OnPropertyChanged("RepeatedSignalDataPassword");
            }
        }

        /// <summary>
        /// Gets a human readable version of the blob encryption key.
        /// </summary>
        public string HumanReadableBlobEncryptionKey { get; private set; }

        /// <summary>
        /// Gets the current error.
        /// </summary>
        public override string Error
        {
            get
            {
                return this.error;
            }

            // Validate clears this first, and later parts of the same call read it back through
            // Error or HasError. A message set early in a step therefore stops the rest of that
            // step.
            set
            {
                this.error = value;
                this.OnPropertyChanged("Error");
            }
        }

        /// <summary>
        /// Gets or sets the user account entity.
        /// </summary>
        private EntityObject UserAccount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the database file was created within this wizard.
        /// </summary>
        private bool DatabaseFileCreatedByWizard { get; set; }

        /// <summary>
        /// Validates the given column for errors.
        /// </summary>
        /// <param name="columnName">Name of the column to validate.</param>
        /// <returns>An error or <see cref="String.Empty"/> if no error occurs.</returns>
        public override string this[string columnName]
        {
            // There is no per-property validation: every column reports no error, so all checks
            // happen in Validate and surface through Error.
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Opens a dialog allowing the user to reset the signal data password.
        /// </summary>
        public void ResetSignalDataPassword()
        {
            // The dialog comes from the composition catalog and gets the server context, so
            // resetting works only after the file-location step has set serverContext.
            var content = Common.Composition.CompositionCatalog.Current.GetExportedValue<ResetSignalDataPasswordDialog>();
            content.ViewModel.DataContext = this.serverContext;

            // Both the view model's Close event and the window's Closed event reload the account.
            // SignalDataPasswordAlreadySet then matches the stored key however the dialog ends,
            // even though the reload can run twice.
            content.ViewModel.Close += (o, e) => this.RefreshUserAccount();

            var window = new ModalWindow
                             {
                                 Content = content,
                                 Title = Properties.Resources.ResetSignalDataPassword_Title,
                                 Width = 600,
                                 MinWidth = 600,
                                 Height = 350,
                                 MinHeight = 350
                             };

            // ShowDialog blocks until the window closes, so the Closed handler is attached before.
            window.Closed += (o, e) => this.RefreshUserAccount();
            window.ShowDialog();
        }

        /// <summary>
        /// Validates the view model on the specified location.
        /// </summary>
        /// <param name="type">The control to validate.</param>
        public override void Validate(Type type)
        {
            // Every branch runs inside this try. Exceptions a branch does not catch itself are
            // logged and rethrown with throw, which keeps the original stack trace.
            try
            {
                // Clearing Error first means a page passes unless its branch sets a new message. A
                // page type that matches no branch always passes.
                this.Error = string.Empty;

                if (type == typeof(AccountConfigurationWelcomeControl))
                {
                    // Security policies are applied before the service is obtained. The step only
                    // checks whether the service reports itself available and logs the reported
                    // status error when it does not.
                    WCFHelper.SetSecurityPolicies();
                    var routingService = this.CreateRoutingService();
                    var status = routingService.GetStatus();
                    if (!status.IsAvailable)
                    {
                        Logger.Write(LogLevel.Error, status.Error, "Management service unavailable.");
                        this.Error = Properties.Resources
                                                .AccountConfigurationUserPasswordControl_AuthenticationServiceUnreachable;
                    }
                }
                else if (type == typeof(AccountConfigurationUserPasswordControl))
                {
                    var routingService = this.CreateRoutingService();
                    try
                    {
                        // The typed credentials are checked by fetching connection information. On
                        // success the account id goes to the settings, where the file-location
                        // step passes it to CreateDatabase and the DbClientSettings.
                        var connectionInfo = routingService.GetConnectionInformation(this.UserName, this.Password, false);
                        DaldaViaApplication.Current.ApplicationSettings.UserAccountId = connectionInfo.UserAccountId;
                        this.UserPasswordValid = true;
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        // EndpointNotFoundException is caught before the general handler, so an
                        // unreachable service gets its own message. Any other failure, a rejected
                        // login included, is shown as invalid user name or password.
                        Logger.Write(LogLevel.Error, ex, "Could not connect to management service.");
                        this.Error = Properties.Resources
                                                .AccountConfigurationUserPasswordControl_AuthenticationServiceUnreachable;
                        this.UserPasswordValid = false;
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, ex, "Username or password are not valid.");
                        this.Error = Properties.Resources.AccountConfigurationUserPasswordControl_InvalidUserNameOrPassword;
                        this.UserPasswordValid = false;
                    }
                }
                else if (type == typeof(AccountConfigurationFileLocationControl))
                {
                    try
                    {
                        // An existing file is rejected unless it is the one this wizard created.
                        // Example: the wizard creates C:\Data\a.tic and the user goes back and
                        // returns with C:\data\A.TIC. DatabaseFileCreatedByWizard is true and the
                        // paths match ignoring case, so there is no error, and the File.Exists
                        // test below skips creating it again.
                        if (File.Exists(this.DatabaseFullFileName) &&
                            !(this.DatabaseFileCreatedByWizard && string.Equals(this.DatabaseFullFileName, this.createdDatabaseFullFileName, StringComparison.OrdinalIgnoreCase)))
                        {
                            this.Error = Properties.Resources.AccountConfigurationFileLocationControl_DataBaseFileAlreadyExists;
                        }
                        else if (!ApplicationHelper.IsValidPath(this.DatabaseFullFileName))
                        {
                            // IsValidPath runs only after the existence test, so an existing path
                            // always gets the already-exists message.
                            this.Error = Properties.Resources
                                                    .AccountConfigurationFileLocationControl_DataBaseFileInvalidPath;
                        }
                        else
                        {
                            // WorkInProgress stays true until the SyncManager is created at the
                            // end of this step or an error path below resets it.
                            this.WorkInProgress = true;

                            // Close all unnecessary database connections, first.
                            DataContextConnections.Current.Where(d => d.Initialized).ToList().ForEach(
                                dcc =>
                                {
                                    dcc.DataContext.Dispose();
                                });
                            // The list is emptied after its initialized contexts are disposed. The
                            // server connection looked up after InitializeDataContext can then
                            // only be one opened for the chosen database.
                            DataContextConnections.Current.Clear();

                            var directory = Path.GetDirectoryName(this.DatabaseFullFileName);
                            // The target folder is created when missing, since the path may come
                            // from the default value or from typed input rather than the dialog.
                            if (!Directory.Exists(directory))
                            {
                                Directory.CreateDirectory(directory);
                            }

                            // User name, password and database path are copied to the application
                            // settings before the database is created. Later account lookups query
                            // by ServiceUser from these settings.
                            DaldaViaApplication.Current.ApplicationSettings.ServiceUser = this.UserName;
                            DaldaViaApplication.Current.ApplicationSettings.ServicePassword = this.Password;
                            DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename =
                                this.DatabaseFullFileName;

                            // Only a missing file is created. A file still existing here passed
                            // the check above, so it is the one this wizard created, and the
                            // contexts are just reopened.
                            if (!File.Exists(this.DatabaseFullFileName))
                            {
                                try
                                {
                                    // The empty database is created with the client connection
                                    // string and the user account id stored by the user-password
                                    // step.
                                    SqlCompactDbClient.CreateDatabase(
                                        DaldaViaApplication.Current.ApplicationSettings.ClientConnectionString,
                                        DaldaViaApplication.Current.ApplicationSettings.UserAccountId);

                                    // A temporary client context is opened on the new file with
                                    // the version check off and missing system objects and
                                    // entities installed. The installation manager can then set up
                                    // the data model in the application's data model language, or
                                    // "en" when none is set.
                                    var dataContextSettings = new DataContextSettings();
                                    dataContextSettings.DbClientSettings =
                                        new Data.Database.DbClientSettings
                                        {
                                            ConnectionString = DaldaViaApplication.Current.ApplicationSettings.ClientConnectionString,
                                            ProviderName = "System.Data.SqlServerCe.4.0",
                                            TenantSchema =
                                                DaldaViaApplication.Current.ApplicationSettings.ServerDatabaseSchema,
                                            InstallMissingSystemObjects = true,
                                            UserAccountId = DaldaViaApplication.Current.ApplicationSettings.UserAccountId
                                        };
                                    dataContextSettings.InstallMissingSystemEntities = true;

                                    dataContextSettings.DataContextType = DataContextType.Client;
                                    dataContextSettings.PerformVersionCheck = false;

                                    // The using block disposes this temporary context before the
                                    // regular client and server contexts are initialized below.
                                    using (var dataContext = DataContext.Create(dataContextSettings))
                                    {
                                        var culture = DaldaViaApplication.Current.DataModelLanguage ?? "en";
                                        var configuration = Data.Database.InstallationManager.Create(dataContext, dataModelLanguage: culture);
                                        if (UpdateCoordinator.FeatureCheckRequired())
                                        {
                                            // Recorded as the upgrade records them on a local database: their model
                                            // and data come from the tenant with the first (initial) sync.
                                            configuration.ActivateAndInstallFeatures(UpdateCoordinator.GetFeatures(culture).ToArray(), ComponentInstallationOptions.None);
                                        }
                                    }

                                    // Recorded only after installation succeeded, so a failed
                                    // attempt never marks the path as created by this wizard.
                                    this.DatabaseFileCreatedByWizard = true;
                                    this.createdDatabaseFullFileName = this.DatabaseFullFileName;
                                }
                                catch (Exception fh)
                                {
                                    // On failure the raw exception message is shown, the partial
                                    // file is removed and WorkInProgress is reset.
                                    this.Error = fh.Message;
                                    Logger.Write(LogLevel.Error, "message: {0} exception: {1}", fh.Message, fh);
                                    try
                                    {
                                        if (File.Exists(this.DatabaseFullFileName))
                                        {
                                            File.Delete(this.DatabaseFullFileName);
                                        }
                                    }
                                    catch (Exception deleteException)
                                    {
                                        // A failed delete is only logged. The creation error
                                        // already in Error is what the user sees.
                                        Logger.Write(LogLevel.Error, "Could not remove database file: {0}", deleteException);
                                    }
                                    this.WorkInProgress = false;
                                    return;
                                }
                            }

                            // Initialize client and server contexts.
                            try
                            {
                                // Client and server connections are both initialized. A false
                                // result is treated as a cancelled update, and the application is
                                // shut down with exit code -1 through the UI dispatcher.
                                if (DaldaViaApplication.Current.InitializeDataContext(
                                    true,
                                    new[] { ConnectionType.Client, ConnectionType.Server },
                                    new[] { ConnectionType.Client, ConnectionType.Server },
                                    true))
                                {
                                    // First throws when no connection has type Server. That
                                    // exception reaches the catch below and becomes the
                                    // no-connection message.
                                    var serverDataContextConnection =
                                        DataContextConnections.Current.First(ddc => ddc.ConnectionType == ConnectionType.Server);
                                    this.serverContext = serverDataContextConnection.FullDataContext;

                                    // Without an environment and current user there is no account
                                    // to configure, so the application is shut down with -1 on the
                                    // UI thread and the step returns.
                                    if (this.serverContext.Environment == null ||
                                        this.serverContext.Environment.CurrentUser == null)
                                    {
                                        Logger.Write(
                                            LogLevel.Error,
                                            "AccountConfigurationWizard: Invalid Environment.CurrentUser ({0}).",
                                            this.serverContext.Environment == null);

                                        Application.Current.Dispatcher.Invoke(() =>
                                        {
                                            Application.Current.ShutdownClean(-1);
                                        });
                                        return;
                                    }

                                    // The culture is synced to the server user only when the user
                                    // entity has the APP_CultureInfo relation. The stored culture
                                    // is replaced when it is missing or when its name differs from
                                    // SelectedCulture.Name.
                                    if (this.serverContext.Environment.CurrentUser.Entity.Relations.Contains("APP_CultureInfo"))
                                    {
                                        var culture = this.serverContext.Environment.CurrentUser.GetMember("APP_CultureInfo") as EntityObject;
                                        if (culture == null || (string)culture.GetMember("APP_CultureInfoName") != this.SelectedCulture.Name)
                                        {
                                            var cultureParams = new[] { new QueryParameter("@CultureName", this.SelectedCulture.Name) };
                                            culture = this.serverContext.SelectSingle(
                                                "From C In APP_CultureInfo Where C.APP_CultureInfoName = @CultureName Select C",
                                                cultureParams);

                                            // When the server has no row for the chosen culture, a
                                            // fallback is used: names starting with "de" map to
                                            // de-DE and all others to en-US. Example: de-AT
                                            // becomes de-DE, and fr-FR becomes en-US.
                                            if (culture == null)
                                            {
                                                var fallback = "en-US";
                                                if (this.SelectedCulture.Name.StartsWith("de"))
                                                {
                                                    fallback = "de-DE";
                                                }

                                                // The field is set directly, so no PropertyChanged
                                                // is raised, but the settings and thread cultures
                                                // are updated the same way the setter does.
                                                this.selectedCulture = this.Cultures.FirstOrDefault(c => c.Name == fallback);
                                                DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture = this.selectedCulture.ToString();
                                                Thread.CurrentThread.CurrentCulture =
                                                    DaldaViaApplication.Current.ApplicationSettings.CurrentUICultureInfo;
                                                Thread.CurrentThread.CurrentUICulture =
                                                    DaldaViaApplication.Current.ApplicationSettings.CurrentUICultureInfo;

                                                cultureParams = new[] { new QueryParameter("@CultureName", fallback) };
                                                culture = this.serverContext.SelectSingle(
                                                        "From C In APP_CultureInfo Where C.APP_CultureInfoName = @CultureName Select C",
                                                        cultureParams);
                                                Logger.Write(LogLevel.Info, "AccountConfigurationWizard: Could not assign requested culture {0}. Falling back to {1}.", this.SelectedCulture.Name, fallback);
                                            }

                                            // The chosen culture entity is attached to the current
                                            // user, and the user is saved on the server.
                                            this.serverContext.Environment.CurrentUser.SetMember("APP_CultureInfo", culture);
                                            this.serverContext.SaveObject(this.serverContext.Environment.CurrentUser);
                                        }
                                    }

                                    // The device list is rebuilt inside a synchronous dispatcher
                                    // Invoke, so the bindable ObservableCollection changes on the
                                    // UI thread and is complete before the step continues.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        // Cleared first, so validating this page again does not
                                        // add the same devices twice.
                                        this.Devices.Clear();
                                        var userAccountUuid =
                                            ((EntityObject)this.serverContext.Environment.CurrentUser.GetMember("UserAccount")).ObjectUuid;
                                        var queryParams =
                                            new[] { new QueryParameter("@UserAccountUuid", userAccountUuid) };
                                        var devices =
                                            this.serverContext.Select(
                                                "From D In Device Where D.UserAccount.UserAccountUuid = @UserAccountUuid Select D",
                                                queryParams);
                                        devices.ToList().ForEach((d => this.Devices.Add(d)));
                                    });
                                }
                                else
                                {
                                    Logger.Write(LogLevel.Error, "AccountConfigurationWizard: Could not initialize data contexts (cancelled update).");

                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        Application.Current.ShutdownClean(-1);
                                    });
                                }
                            }
                            catch (Exception ex6)
                            {
                                // Any exception while opening the contexts, assigning the culture
                                // or loading devices is shown as no connection. The step then
                                // returns before a SyncManager exists.
                                Logger.Write(LogLevel.Error, ex6, "AccountConfigurationWizard: Could not initialize data contexts.");
                                this.Error = Properties.Resources.AccountConfigurationFileLocationControl_NoConnection;
                                this.WorkInProgress = false;
                                return;
                            }

                            // The SyncManager is created on the UI thread with its SyncFinished
                            // handler attached. The signal-data step starts the sync with it, so
                            // that step needs this one to have succeeded.
                            this.Dispatcher.Invoke(() =>
                                                       {
                                                           this.SyncManager = new SyncManager();
                                                           this.SyncManager.SyncFinished += this.SyncManager_SyncFinished;
                                                           this.WorkInProgress = false;
                                                       });
                        }
                    }
                    catch (CommunicationException ex7)
                    {
                        // CommunicationException is caught before the general handler, so service
                        // failures get the no-connection message and anything else gets the
                        // invalid-folder message.
                        Logger.Write(LogLevel.Error, "Error while validating AccountConfigurationFileLocationControl: {0}", ex7);
                        this.Error = Properties.Resources.AccountConfigurationFileLocationControl_NoConnection;
                        this.WorkInProgress = false;
                    }
                    catch (Exception ex8)
                    {
                        Logger.Write(LogLevel.Error, "Error while validating AccountConfigurationFileLocationControl: {0}", ex8);
                        this.Error = Properties.Resources.AccountConfigurationFileLocationControl_InvalidFolder;
                        this.WorkInProgress = false;
                    }
                }
                else if (type == typeof(AccountConfigurationDeviceControl))
                {
                    // Checked in order: a new device needs a name, an existing one needs a
                    // selection, and a new name must not equal any loaded DeviceName. The
                    // comparison is ordinal and case-sensitive, so with a device "Laptop" the name
                    // "Laptop" fails but "laptop" passes.
                    if (this.IsNewDevice && string.IsNullOrEmpty(this.NewDeviceName))
                    {
                        this.Error = Properties.Resources.AccountConfigurationDeviceControl_EnterNameOrChooseExisting;
                    }
                    else if (!this.IsNewDevice && this.SelectedDevice == null)
                    {
                        this.Error = Properties.Resources.AccountConfigurationDeviceControl_EnterNameOrChooseExisting;
                    }
                    else if (this.IsNewDevice
                        && this.Devices.Count(
                                       d =>
                                       d.GetMember("DeviceName").ToString() == this.NewDeviceName)
                                   > 0)
                    {
                        this.Error = Properties.Resources.AccountConfigurationDeviceControl_DeviceAlreadyExists;
                    }
                    else
                    {
                        if (!this.IsNewDevice)
                        {
                            // The confirmation runs on the UI thread. A nested frame waits until the
                            // dialog closes, so "confirmed" is read afterwards. If the user
                            // declines, the step fails through Error.
                            this.Dispatcher.Invoke(() =>
                                                       {
                                                           var confirmed = false;
                                                           var frame = new System.Windows.Threading.DispatcherFrame();

                                                           RadWindow.Confirm(
                                                               new DialogParameters
                                                                   {
                                                                       Header =
                                                                           Properties.Resources
                                                                                     .AccountConfigurationDeviceControl_ChooseDeviceConfirmTitle,
                                                                       Content =
                                                                           Properties.Resources
                                                                                     .AccountConfigurationDeviceControl_ChooseDeviceConfirm,
                                                                       Closed = (s, e) =>
                                                                                    {
                                                                                        // Only an explicit true counts as confirmed, and a
                                                                                        // null result counts as declined. Setting Continue
                                                                                        // to false ends the nested frame so PushFrame
                                                                                        // returns.
                                                                                        confirmed = e.DialogResult.HasValue && e.DialogResult.Value;
                                                                                        frame.Continue = false;
                                                                                    }
                                                                   });
                                                           System.Windows.Threading.Dispatcher.PushFrame(frame);

                                                           if (!confirmed)
                                                           {
                                                               this.Error = Properties.Resources
                                                                                      .AccountConfigurationDeviceControl_ChooseDeviceError;
                                                               return;
                                                           }
                                                       });

                            // The return inside the dispatcher lambda only leaves the lambda, so
                            // the declined confirmation is detected here through Error.
                            if (!string.IsNullOrEmpty(this.Error))
                            {
                                return;
                            }
                        }

                        // WorkInProgress is set only after all checks pass, and it is reset below
                        // once the settings are saved.
                        this.WorkInProgress = true;
                        if (this.IsNewDevice)
                        {
                            // A new device gets a fresh Guid now. The entity with this id is
                            // created only in SyncManager_SyncFinished after a successful sync.
                            DaldaViaApplication.Current.ApplicationSettings.DeviceId = Guid.NewGuid();
                        }
                        else
                        {
                            DaldaViaApplication.Current.ApplicationSettings.DeviceId = this.SelectedDevice.ObjectUuid;

                            // Check if there is already an active SyncClient with the selected device id.
                            //   This would prevent/break new sync clients.
                            if (this.serverContext.DbClient.GetActiveSyncClient(DaldaViaApplication.Current.ApplicationSettings.DeviceId) != null)
                            {
                                Logger.Write(LogLevel.Info, "Deprecating device {0} during initial configuration.", DaldaViaApplication.Current.ApplicationSettings.DeviceId);
                                this.serverContext.DbClient.DeprecateDevice(DaldaViaApplication.Current.ApplicationSettings.DeviceId);
                            }
                        }

                        // SelectedDeviceId mirrors DeviceId, and both are saved in one Save call.
                        DaldaViaApplication.Current.ApplicationSettings.SelectedDeviceId =
                            DaldaViaApplication.Current.ApplicationSettings.DeviceId;
                        DaldaViaApplication.Current.ApplicationSettings.Save();

                        // Reloading the account sets SignalDataPasswordAlreadySet, which decides
                        // the next page's branch. It uses the serverContext set by the
                        // file-location step.
                        this.RefreshUserAccount();
                        this.WorkInProgress = false;
                    }
                }
                else if (type == typeof(AccountConfigurationSignalData))
                {
                    // Stays null until a branch below unlocks or creates a key. It is used only
                    // when no error was set.
                    byte[] blobEncryptionKey = null;
                    // A null password is always rejected. An empty one is rejected unless a key
                    // already exists, in which case it is still tried against the stored key. For
                    // a new key, the repetition must be present and equal by ordinal,
                    // case-sensitive comparison.
                    if (this.SignalDataPassword != null && (this.SignalDataPassword.Length > 0 || this.SignalDataPasswordAlreadySet))
                    {
                        if (this.SignalDataPasswordAlreadySet)
                        {
                            // Use the existing key, encrypted in the database.
                            var salt = (byte[])this.UserAccount.GetMember("Salt");
                            var blobEncryptionKeyProtected = (byte[])this.UserAccount.GetMember("BlobEncryptionKey");
                            try
                            {
                                // The protection key is derived from the password and the stored
                                // salt and decrypts the stored key. A wrong password makes this
                                // fail and is shown as incorrect. On success the derived
                                // protection key, not the password, goes to the settings.
                                var protectionKey = EncryptionHelper.DeriveKey(this.SignalDataPassword, salt);
                                var key = EncryptionHelper.Decrypt(blobEncryptionKeyProtected, protectionKey);

                                DaldaViaApplication.Current.ApplicationSettings.BlobEncryptionKeyProtectionKey = protectionKey;
                                blobEncryptionKey = key;
                            }
                            catch (Exception)
                            {
                                this.Error = Properties.Resources.AccountConfigurationSignalData_IncorrectPassword;
                            }
                        }
                        else if (this.RepeatedSignalDataPassword != null)
                        {
                            if (!this.SignalDataPassword.Equals(this.RepeatedSignalDataPassword))
                            {
                                this.Error = Properties.Resources.AccountConfigurationSignalData_DifferentPasswords;
                            }
                        }
                        else
                        {
                            this.Error = Properties.Resources.AccountConfigurationSignalData_RepeatPassword;
                        }
                    }
                    else
                    {
                        this.Error = Properties.Resources.AccountConfigurationSignalData_EnterPassword;
                    }

                    // A new key is made only when the input passed and no key was known when the
                    // account was last loaded.
                    if (!this.HasError && !this.SignalDataPasswordAlreadySet)
                    {
                        // To request a new encryption key, we have to generate new key and salt.
                        var key = EncryptionHelper.GenerateKey();
                        var salt = EncryptionHelper.GenerateSalt();
                        // The random key is encrypted with a key derived from the password and a
                        // fresh salt. The salt and encrypted key are what gets stored if the
                        // account still has no key.
                        var protectionKey = EncryptionHelper.DeriveKey(this.SignalDataPassword, salt);
                        var encryptedKey = EncryptionHelper.Encrypt(key, protectionKey);

                        var userNameParam =
                            new[] { new QueryParameter("@Username", DaldaViaApplication.Current.ApplicationSettings.ServiceUser) };

                        try
                        {
                            // The account is reloaded inside a transaction, so a key stored since
                            // the last RefreshUserAccount is seen before anything is written.
                            this.serverContext.DbClient.BeginTransaction();

                            UserAccount = (EntityObject)this.serverContext.SelectSingle(
                                "From U In UserDetail Where U.Username = @Username Select New With { U.UserAccount }",
                                userNameParam).GetMember("UserAccount");

                            // If a key appeared meanwhile, the typed password is tried on it. A
                            // match uses that key and rolls back, since nothing was written. A
                            // mismatch reports that a key already exists.
                            if (this.UserAccount.GetMember("BlobEncryptionKey") != null)
                            {
                                // Use key from database, if it is already present.
                                try
                                {
                                    var tempProtectionKey = EncryptionHelper.DeriveKey(this.SignalDataPassword, (byte[])this.UserAccount.GetMember("Salt"));
                                    var tempKey = EncryptionHelper.Decrypt((byte[])this.UserAccount.GetMember("BlobEncryptionKey"), tempProtectionKey);

                                    DaldaViaApplication.Current.ApplicationSettings.BlobEncryptionKeyProtectionKey = tempProtectionKey;
                                    blobEncryptionKey = tempKey;
                                    this.serverContext.DbClient.TryRollbackTransaction();
                                }
                                catch (Exception)
                                {
                                    this.serverContext.DbClient.TryRollbackTransaction();
                                    this.Error = Properties.Resources.AccountConfigurationSignalData_KeyAlreadyExists;
                                }
                            }
                            else
                            {
                                // Store key in database.
                                this.UserAccount.SetMember("Salt", salt);
                                this.UserAccount.SetMember("BlobEncryptionKey", encryptedKey);
                                // Salt and encrypted key are saved together and committed before
                                // the settings take the new protection key.
                                this.serverContext.SaveObject(this.UserAccount);
                                this.serverContext.DbClient.TryCommitTransaction();

                                DaldaViaApplication.Current.ApplicationSettings.BlobEncryptionKeyProtectionKey = protectionKey;
                                blobEncryptionKey = key;
                            }
                        }
                        catch (Exception)
                        {
                            // Any other failure in the transaction rolls it back and shows the
                            // generic error.
                            this.serverContext.DbClient.TryRollbackTransaction();
                            this.Error = Properties.Resources.AccountConfiguration_UnexpectedError;
                        }
                    }

                    if (!this.HasError)
                    {
                        // The unlocked key goes to the default connection's DbClient, and the
                        // human-readable form is built from the same bytes.
                        DataContextConnections.Default.FullDataContext.DbClient.BlobEncryptionKey = blobEncryptionKey;
                        this.HumanReadableBlobEncryptionKey = EncryptionHelper.StringFromKey(blobEncryptionKey);

                        // StartupBehaviorConfigured is set only when autorun could be enabled. The
                        // settings are saved either way.
                        if (MagicKeyHelper.EnableAutorun(
                            IdentifierHelper.SignalTrackerKey,
                            ProcessHelper.SignalTrackerCall))
                        {
                            DaldaViaApplication.Current.ApplicationSettings.StartupBehaviorConfigured = true;
                        }

                        DaldaViaApplication.Current.ApplicationSettings.Save();

                        // Synchronize with server
                        this.SyncManager.SyncAsync(this.UserAccount.ObjectUuid, true);
                        // WorkInProgress is set after the sync starts and stays true until
                        // SyncManager_SyncFinished resets it. The sync uses UserAccount, loaded by
                        // RefreshUserAccount or by the transaction above.
                        this.WorkInProgress = true;
                    }
                }
                else if (type == typeof(AccountConfigurationSyncControl))
                {
                    try
                    {
                        // The sync counts only if its last success is dated today. Example: a sync
                        // that succeeded just before midnight and is checked just after it marks
                        // the configuration failed. Any exception here, such as a missing
                        // SyncManager, also marks it failed.
                        if (this.SyncManager.LastSuccessfulSync.Date != DateTime.Today)
                        {
                            this.initialConfigurationFailed = true;
                        }
                    }
                    catch (Exception)
                    {
                        this.initialConfigurationFailed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, "Unhandled exception in initial configuration.");
                throw;
            }
        }

        /// <summary>
        /// Reloads user account entity.
        /// </summary>
        private void RefreshUserAccount()
        {
            // Looks the account up through the UserDetail whose Username equals the stored
            // ServiceUser and takes its UserAccount member. This needs serverContext, and it
            // throws when no UserDetail matches, because SelectSingle then returns null.
            var userNameParam =
                new[] { new QueryParameter("@Username", DaldaViaApplication.Current.ApplicationSettings.ServiceUser) };
            this.UserAccount =
                (EntityObject)this.serverContext.SelectSingle(
                    "From U In UserDetail Where U.Username = @Username Select New With { U.UserAccount }",
                    userNameParam).GetMember("UserAccount");
            // A stored BlobEncryptionKey means the signal-data step must unlock the existing key
            // instead of creating one.
            this.SignalDataPasswordAlreadySet = this.UserAccount.GetMember("BlobEncryptionKey") != null;
        }

        /// <summary>
        /// Handles <see cref="SyncManager.SyncFinished"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Passes the result, if the sync was successful.</param>
        private void SyncManager_SyncFinished(object sender, Common.Sync.SyncFinishedEventArgs e)
        {
            // A requested new device is created only after a successful sync, using the DeviceId
            // from the device step. A failed sync therefore leaves no device record.
            if (e.Successful && this.IsNewDevice)
            {
                // Create new device, if requested.

                var userNameParam =
                    new[] { new QueryParameter("@Username", DaldaViaApplication.Current.ApplicationSettings.ServiceUser) };
                var user = this.serverContext.SelectSingle(
                    "From U In UserDetail Where U.Username = @Username Select New With { .UserAccountUuid = U.UserAccount.UserAccountUuid }",
                    userNameParam);

                // The entity is created from the default connection's model with DeviceId as its
                // id. It is linked to the account uuid, marked as new and saved through the
                // default full data context.
                var device = DataContextConnections.Default.DataContext.Model.Entities["SYS_Device"].CreateEntityObject<EntityObject>(DaldaViaApplication.Current.ApplicationSettings.DeviceId, null);
                device.SetMember("DeviceName", this.NewDeviceName);
                device.SetMember("UserAccount", (Guid)user.GetMember("UserAccountUuid"));
                device.MarkAsNew(true);

                DataContextConnections.Default.FullDataContext.SaveObject(device);
            }

            // The rest runs on the UI thread. On failure the failed flag is set and an alert is
            // shown, and Finished is set in both cases. The WorkInProgress notification is raised
            // after both flags, so a listener reacting to it sees their final values.
            this.Dispatcher.Invoke(
                () =>
                {
                    if (!e.Successful)
                    {
                        this.InitialConfigurationFailed = true;
                        RadWindow.Alert(@"An error occurred during sync, please consult the log and retry initial account configuration");
                    }

                    this.WorkInProgress = false;

                    this.InitialConfigurationFinished = true;
                    this.OnPropertyChanged("WorkInProgress");
                });
        }

        /// <summary>
        /// Creates an instance of <see cref="IRoutingService"/>.
        /// </summary>
        /// <returns>A new instance.</returns>
        private IRoutingService CreateRoutingService()
        {
            // An IRoutingService exported in the composition catalog is used first (the first one
            // when several exist), and the typed credentials are then not used here.
            var routingServices = Common.Composition.CompositionCatalog.Current.GetExports<IRoutingService>();
            if (routingServices.Count() > 0)
            {
                return routingServices.First().Value;
            }

            // Otherwise a proxy is built from the current UserName and Password and the endpoint
            // settings. Each call builds a new one, so changed credentials take effect on the next
            // validation.
            var serviceProxy = ManagementServiceProxy.Create(
                this.UserName,
                this.Password,
                DaldaViaApplication.Current.ApplicationSettings.ServiceEndpointName,
                DaldaViaApplication.Current.ApplicationSettings.ServiceEndpointAddress);
            // The lambda reads ChangePasswordFunction each time it runs, so a function assigned
            // after the proxy was created is still used.
            serviceProxy.ChangeCredentialsFunction = (r) => { return DaldaViaApplication.Current.ChangePasswordFunction.Invoke(r); };
            return serviceProxy;
        }
    }
}
