/*
 * Runs the first-run account setup. The user enters a username, a password (read from a templated
 * password box), an endpoint name and a local database file path. The proceed command then runs a
 * fixed chain: it checks the credentials against the management service, creates the local SQL
 * Server Compact database, saves the application settings, initializes the data contexts and runs
 * a first sync. The chain stops at the first failing step and shows its message through Error; the
 * dialog result is set only by the sync or shutdown outcome. IsBusy blocks a second run while a
 * chain is in progress. Two private fields remember, across retries, a database file this dialog
 * created.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.Install;
using DaldaVia.Data.RoutingService;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Sync;
using DaldaVia.Windows.Controls.Properties;
using Version = System.Version;

namespace DaldaVia.Windows.Controls.Configuration
{
    /// <summary>
    /// Authentication dialog implementation.
    /// </summary>
    public class DefaultConfigurationDialog : Control, System.ComponentModel.IDataErrorInfo, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Only the username is a dependency property; the password is read straight from the
        /// template's password box when the proceed command runs.
        /// </summary>
        public static readonly DependencyProperty UsernameProperty =
            DependencyProperty.Register(
                "Username",
                typeof(string),
                typeof(DefaultConfigurationDialog),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Set to IdentifierHelper.DatabaseFileName by the constructor and replaced by the browse
        /// command; on proceed it is compared case-insensitively with the path this dialog last
        /// created.
        /// </summary>
        public static readonly DependencyProperty LocalDatabasePathProperty =
            DependencyProperty.Register(
                "LocalDatabasePath",
                typeof(string),
                typeof(DefaultConfigurationDialog),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Passed to ManagementServiceProxy.Create together with a null endpoint address.
        /// </summary>
        public static readonly DependencyProperty EndpointNameProperty =
            DependencyProperty.Register(
                "EndpointName",
                typeof(string),
                typeof(DefaultConfigurationDialog),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Bound in the constructor to OnBrowseLocalDatabasePath, which lets the user pick the
        /// database file through a save dialog.
        /// </summary>
        public static readonly RoutedCommand BrowseLocalDatabasePathCommand =
            new RoutedCommand("BrowseLocalDatabasePath", typeof(DefaultConfigurationDialog));

        /// <summary>
        /// Its CanExecute handler returns false while IsBusy is true, so the command cannot start
        /// again while a login chain is still awaiting.
        /// </summary>
        public static readonly RoutedCommand ProceedLoginCommand =
            new RoutedCommand("ProceedLoginCommand", typeof(DefaultConfigurationDialog));

        /// <summary>
        /// True for the whole of OnProceedLogin; the finally block there resets it on every exit
        /// path.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(
                "IsBusy",
                typeof(bool),
                typeof(DefaultConfigurationDialog),
                new PropertyMetadata(false));

        /// <summary>
        /// Null until the sync step, which assigns a new instance on each attempt that reaches it.
        /// </summary>
        public static readonly DependencyProperty SyncManagerProperty =
            DependencyProperty.Register(
                "SyncManager",
                typeof(SyncManager),
                typeof(DefaultConfigurationDialog),
                new PropertyMetadata(null));

        /// <summary>
        /// True only while the first sync is awaited.
        /// </summary>
        public static readonly DependencyProperty IsSyncingProperty =
            DependencyProperty.Register(
                "IsSyncing",
                typeof(bool),
                typeof(DefaultConfigurationDialog),
                new PropertyMetadata(false));

        public static readonly DependencyProperty ShowAdvancedSettingsProperty =
            DependencyProperty.Register(
                "ShowAdvancedSettings",
                typeof(bool),
                typeof(DefaultConfigurationDialog),
                new PropertyMetadata(false));

        public static readonly DependencyProperty HeaderTitleProperty =
            DependencyProperty.Register(
                "HeaderTitle",
                typeof(string),
                typeof(DefaultConfigurationDialog),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty HeaderDescriptionProperty =
             DependencyProperty.Register(
                 "HeaderDescription",
                 typeof(string),
                 typeof(DefaultConfigurationDialog),
                 new PropertyMetadata(string.Empty));

        /// <summary>
        /// Kept in step with Error by the Error setter; nothing else in this class writes it.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty =
            DependencyProperty.Register(
                "HasError",
                typeof(bool),
                typeof(DefaultConfigurationDialog),
                new PropertyMetadata(false));

        /// <summary>
        /// Assigned in OnApplyTemplate; OnProceedLogin reads its Password, so the template must
        /// supply PART_PasswordBox before the command runs.
        /// </summary>
        private PasswordBox passwordBox;
        private string error;
        /// <summary>
        /// Together with the next field, this stays set across retries once a CreateLocalDatabase
        /// call reports DatabaseCreated; this class never clears it.
        /// </summary>
        private bool databaseFileCreatedByWizard;
        private string databaseFileCreatedPath;

        /// <summary>
        /// Static constructor
        /// </summary>
        static DefaultConfigurationDialog()
        {
            // Points the default style key at this type, so the theme style for this type supplies
            // the control template, including its password box part.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DefaultConfigurationDialog),
                new FrameworkPropertyMetadata(typeof(DefaultConfigurationDialog)));
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DefaultConfigurationDialog()
        {
            // The bindings sit on the control itself, so the commands raised by elements inside
            // its template route up to these handlers.
            CommandBindings.Add(new CommandBinding(BrowseLocalDatabasePathCommand, OnBrowseLocalDatabasePath));
            CommandBindings.Add(new CommandBinding(ProceedLoginCommand, OnProceedLogin, OnCanProceedLogin));

            EndpointName = IdentifierHelper.ConfigurationName;
            LocalDatabasePath = IdentifierHelper.DatabaseFileName;
        }

        public string Error
        {
            get
            {
                return error;
            }
            set
            {
                // Only a changed value raises PropertyChanged and recomputes HasError; assigning
                // the same message again does nothing.
                if (error != value)
                {
                    error = value;
                    OnPropertyChanged("Error");
                    // For example, Error = null or "" gives HasError false, and any non-empty
                    // message gives true.
                    this.HasError = !string.IsNullOrEmpty(this.Error);
                }
            }
        }

        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        /// <summary>
        /// Reset to false at the start of each proceed, then set to true once the credentials pass;
        /// the shutdown path also sets it true.
        /// </summary>
        public bool UsernamePasswordValid { get; private set; }

        /// <summary>
        /// Set to true when the data context update is cancelled or when the first sync does not
        /// succeed.
        /// </summary>
        public bool RequestedApplicationShutdown { get; private set; }

        public string Username
        {
            get { return (string)GetValue(UsernameProperty); }
            set { SetValue(UsernameProperty, value); }
        }

        public string LocalDatabasePath
        {
            get { return (string)GetValue(LocalDatabasePathProperty); }
            set { SetValue(LocalDatabasePathProperty, value); }
        }

        public string EndpointName
        {
            get { return (string)GetValue(EndpointNameProperty); }
            set { SetValue(EndpointNameProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public bool ShowAdvancedSettings
        {
            get { return (bool)this.GetValue(ShowAdvancedSettingsProperty); }
            set { this.SetValue(ShowAdvancedSettingsProperty, value); }
        }

        public SyncManager SyncManager
        {
            get { return (SyncManager)this.GetValue(SyncManagerProperty); }
            set { this.SetValue(SyncManagerProperty, value); }
        }

        public bool IsSyncing
        {
            get { return (bool)this.GetValue(IsSyncingProperty); }
            set { this.SetValue(IsSyncingProperty, value); }
        }

        public string HeaderTitle
        {
            get { return (string)this.GetValue(HeaderTitleProperty); }
            set { this.SetValue(HeaderTitleProperty, value); }
        }

        public string HeaderDescription
        {
            get { return (string)this.GetValue(HeaderDescriptionProperty); }
            set { this.SetValue(HeaderDescriptionProperty, value); }
        }

        /// <summary>
        /// Returns null for every column, so bindings get no per-property validation errors;
        /// failures are reported only through Error.
        /// </summary>
        public string this[string columnName]
        {
            get { return null; }
        }

        /// <summary>
        /// Applies template
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The cast throws if the part exists but is not a PasswordBox; a template without the
            // part leaves the field null.
            passwordBox = (PasswordBox)GetTemplateChild("PART_PasswordBox");
        }

        /// <summary>
        /// Validates username and password
        /// </summary>
        private static async Task<ValidateUsernameAndPasswordResult> ValidateUsernameAndPassword(string username, string servicePassword, string endpointName, string endpointAddress)
        {
            try
            {
                // Both proxy creation and the connection query sit inside the try, so failures
                // from either are turned into a result rather than thrown.
                ManagementServiceProxy serviceProxy = ManagementServiceProxy.Create(username, servicePassword, endpointName, endpointAddress);
                // The blocking service call runs as a task and is awaited, so the calling UI
                // handler is not blocked while the service answers.
                var info = await Task.Factory.StartNew(() => serviceProxy.GetConnectionInformation(username, servicePassword, false));
                // The account id from the connection information is carried on to database
                // creation, the settings and the sync.
                return new ValidateUsernameAndPasswordResult(true, info.UserAccountId, string.Empty);
            }
            catch (System.ServiceModel.EndpointNotFoundException e)
            {
                // An unreachable endpoint gets its own message; every other exception falls
                // through to the invalid-credentials message below. Both failure results carry
                // Guid.Empty.
                Logger.Write(LogLevel.Error, e, "Could not connect to management service.");
                return new ValidateUsernameAndPasswordResult(false, System.Guid.Empty, Properties.Resources.DefaultConfigurationDialog_AuthenticationServiceUnreachable);
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.Error, e, "Username or password are not valid.");
                return new ValidateUsernameAndPasswordResult(false, System.Guid.Empty, Properties.Resources.DefaultConfigurationDialog_InvalidUserNameOrPassword);
            }
        }

        /// <summary>
        /// Creates the local database
        /// </summary>
        private static async Task<InitializeLocalDatabaseResult> CreateLocalDatabase(Guid userAccountId, string localDatabasePath, bool databaseFileCreated)
        {
            // Only show the data base file exists error if it is not created by this wizard
            if (File.Exists(localDatabasePath) && !databaseFileCreated)
            {
                // An existing file is refused unless the caller says this dialog made it. Example:
                // an earlier attempt created C:\Data\a.tic and a later step failed; the retry
                // passes true, this check is skipped, and the existing file is reused.
                return new InitializeLocalDatabaseResult(false, Properties.Resources.DefaultConfigurationDialog_DataBaseFileAlreadyExists, databaseFileCreated);
            }

            // The path check comes after the existence check, so an existing file is reported as
            // existing before its path is judged.
            if (!ApplicationHelper.IsValidPath(localDatabasePath))
            {
                return new InitializeLocalDatabaseResult(false, Properties.Resources.DefaultConfigurationDialog_DataBaseFileInvalidPath, databaseFileCreated);
            }

            // Every initialized data context in the shared list is disposed and the list emptied;
            // this happens even when the file already exists and no new file is created.
            // InitializeDataContexts later looks up the client entry in this list.
            DataContextConnections.Current.Where(d => d.Initialized).ToList().ForEach(dcc => ((IDisposable)dcc.DataContext).Dispose());
            DataContextConnections.Current.Clear();

            // The parent folder is created when missing, so a path into a new folder is accepted.
            string directoryName = Path.GetDirectoryName(localDatabasePath);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            // Reaching here with an existing file means it was accepted above as this dialog's
            // own, so creation is skipped and success is returned with the incoming flag.
            if (!File.Exists(localDatabasePath))
            {
                try
                {
                    // The connection string is built by the SQL Server Compact builder from the
                    // file path alone.
                    var csb = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder();
                    csb.DataSource = localDatabasePath;
                    var clientConnectionString = csb.ConnectionString;

                    // Creating the database, installing system objects and installing features all
                    // run together in one awaited task.
                    await Task.Factory.StartNew(() =>
                    {
                        SqlCompactDbClient.CreateDatabase(clientConnectionString, userAccountId);

                        // These settings make the context install any missing system objects and
                        // entities into the new client database.
                        var settings = new DataContextSettings();
                        settings.DbClientSettings = new DbClientSettings()
                        {
                            ConnectionString = clientConnectionString,
                            ProviderName = "System.Data.SqlServerCe.4.0",
                            TenantSchema = string.Empty,
                            InstallMissingSystemObjects = true,
                            UserAccountId = userAccountId
                        };
                        settings.InstallMissingSystemEntities = true;
                        settings.DataContextType = DataContextType.Client;

                        // Do not check for version when installing the database, because this will be an invalid database automatically
                        // causing an infinite loop during update step
                        settings.PerformVersionCheck = false;
                        // The context is disposed at the end of this block; later steps open their
                        // own contexts through InitializeDataContexts.
                        using (var dc = DaldaVia.Data.DataContext.Create(settings))
                        {
                            // Install metadata for the user's language
                            string language = DaldaViaApplication.Current.DataModelLanguage ?? "en";
                            var im = InstallationManager.Create(dc, null, language);

                            // Force check for feature updates, because a feature is installed during the application
                            // startup, which may cause a version mismatch between client/server.
                            if (DaldaVia.UI.Common.Version.UpdateCoordinator.FeatureCheckRequired())
                            {
                                im.ActivateAndInstallFeatures(DaldaVia.UI.Common.Version.UpdateCoordinator.GetFeatures(language).ToArray(), ComponentInstallationOptions.None);
                            }
                        }
                    });
                    // Becomes true only after the whole task finishes; an exception thrown inside
                    // the task leaves the flag at its incoming value.
                    databaseFileCreated = true;
                }
                catch (Exception ex)
                {
                    // The raw exception message becomes the error the dialog shows.
                    Logger.Write(LogLevel.Error, "message: {0} exception: {1}", ex.Message, ex);
                    return new InitializeLocalDatabaseResult(false, ex.Message, databaseFileCreated);
                }
            }

            return new InitializeLocalDatabaseResult(true, string.Empty, databaseFileCreated);
        }

        /// <summary>
        /// Try to initialize data contexts
        /// </summary>
        private static InitializeDataContextsResult InitializeDataContexts()
        {
            try
            {
                // A false return is treated as a cancelled update: it is logged and reported with
                // ShutdownRequested set so the caller shuts the application down.
                bool userCancelledUpdate = !DaldaViaApplication.Current.InitializeDataContext(
                    true,
                    new[] { ConnectionType.Server, ConnectionType.Client },
                    new[] { ConnectionType.Server, ConnectionType.Client },
                    true);

                if (userCancelledUpdate)
                {
                    string message = "AccountConfigurationWizard: Could not initialize data contexts (cancelled update).";
                    Logger.Write(LogLevel.Error, message);
                    return new InitializeDataContextsResult(false, message, true);
                }

                // Check to see if initializing is ok
                var dataContext = DataContextConnections.Current.First(ddc => ddc.ConnectionType == ConnectionType.Client).DataContext;
                // A missing environment or current user is only logged; the method still returns
                // success. First throws when no client entry exists, and the catch below turns
                // that into a generic failure.
                if (dataContext.Environment == null || dataContext.Environment.CurrentUser == null)
                {
                    // The placeholder receives whether Environment is null, so the log shows True
                    // or False.
                    var errorMessage = string.Format("AccountConfigurationWizard: Invalid Environment.CurrentUser ({0}).", dataContext.Environment == null);
                    Logger.Write(LogLevel.Error, errorMessage);
                }
            }
            catch (Exception ex)
            {
                // Any exception gives a generic message that points the user to the log, with
                // ShutdownRequested false.
                var errorMessage = Properties.Resources.DefaultConfigurationDialog_ConsultLog;
                Logger.Write(LogLevel.Error, ex, "AccountConfigurationWizard: Could not initialize data contexts.");
                return new InitializeDataContextsResult(false, errorMessage, false);
            }

            return new InitializeDataContextsResult(true, null, false);
        }

        /// <summary>
        /// Raised when property value changed
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when browse database path.
        /// </summary>
        private void OnBrowseLocalDatabasePath(object sender, ExecutedRoutedEventArgs args)
        {
            // Marked handled so the command does not route further.
            args.Handled = true;

            // Opens on the current path with a ".tic" default extension and asks before
            // overwriting an existing file.
            var dialog = new SaveFileDialog()
            {
                FileName = LocalDatabasePath,
                CheckPathExists = true,
                CreatePrompt = false,
                DefaultExt = ".tic",
                Filter = Properties.Resources.DefaultConfigurationDialog_Filter,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                OverwritePrompt = true
            };

            // ShowDialog returns a nullable bool; only true replaces the path, and cancelling
            // keeps the old value.
            if (dialog.ShowDialog() == true)
            {
                LocalDatabasePath = dialog.FileName;
            }
        }

        /// <summary>
        /// Called when can execute configure proceed login.
        /// </summary>		
        private void OnCanProceedLogin(object sender, CanExecuteRoutedEventArgs e)
        {
            // This is the only gate on proceeding; empty fields are not checked here.
            e.CanExecute = !this.IsBusy;
            e.Handled = true;
        }

        /// <summary>
        /// Called when proceed login.
        /// </summary>	
        private async void OnProceedLogin(object sender, ExecutedRoutedEventArgs args)
        {
            // Disables the proceed command through OnCanProceedLogin until the finally block
            // clears it.
            IsBusy = true;
            // Both outcome flags are reset at the start of each attempt, so the values left by a
            // previous attempt do not survive.
            this.RequestedApplicationShutdown = false;
            this.UsernamePasswordValid = false;
            try
            {
                // Get username and password
                var servicePassword = passwordBox.Password;

                // Validate username and password
                var validationResult = await ValidateUsernameAndPassword(Username, servicePassword, EndpointName, null);
                // On failure the message is shown and the method returns; the finally block
                // re-enables the command so the user can retry.
                if (!validationResult.Success)
                {
                    Error = validationResult.Error;
                    return;
                }

                var userAccountId = validationResult.UserAccountId;
                this.UsernamePasswordValid = true;

                // Create the local database
                var localDatabasePath = LocalDatabasePath;
                // Example: an attempt created C:\Data\a.tic, and the retry path is c:\data\A.TIC,
                // so this is true; a different path gives false, and an existing file there is
                // refused.
                var databaseFileCreated = this.databaseFileCreatedByWizard && string.Equals(this.databaseFileCreatedPath, localDatabasePath, StringComparison.OrdinalIgnoreCase);
                var initializeLocalDatabaseResult = await CreateLocalDatabase(userAccountId, localDatabasePath, databaseFileCreated);
                // Keep the created flag across attempts even when the step fails. On a retry,
                // CreateLocalDatabase then accepts the file that an earlier attempt of this dialog
                // left behind at the same path instead of reporting that it already exists.
                if (initializeLocalDatabaseResult.DatabaseCreated)
                {
                    databaseFileCreatedByWizard = true;
                    databaseFileCreatedPath = localDatabasePath;
                }
                // Checked after the created flag is stored, so a failed step still records a file
                // it created.
                if (!initializeLocalDatabaseResult.Success)
                {
                    Error = initializeLocalDatabaseResult.Error;
                    return;
                }

                // Settings are written only after the credentials and the local database have both
                // succeeded.
                DaldaViaApplication.Current.ApplicationSettings.UserAccountId = userAccountId;
                DaldaViaApplication.Current.ApplicationSettings.ServiceUser = this.Username;
                DaldaViaApplication.Current.ApplicationSettings.ServicePassword = servicePassword;
                DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename = this.LocalDatabasePath;
                // A new device id is generated each time an attempt reaches this point.
                DaldaViaApplication.Current.ApplicationSettings.DeviceId = System.Guid.NewGuid();

                // Only set and save if all fine, because the wizard is not finished.
                DaldaViaApplication.Current.ApplicationSettings.StartupBehaviorConfigured = true;
                // Saved before data context initialization, so a failure in a later step leaves
                // these settings persisted.
                DaldaViaApplication.Current.ApplicationSettings.Save();

                // Initialize the data contexts
                var initializeDataContextsResult = InitializeDataContexts();
                // A cancelled update shuts down; any other failure only shows its message and lets
                // the user retry.
                if (!initializeDataContextsResult.Success)
                {
                    if (initializeDataContextsResult.ShutdownRequested)
                    {
                        // Requests shutdown with exit code -1, then marks the outcome and sets the
                        // dialog result to false; Error is still assigned below.
                        Application.Current.ShutdownClean(-1);

                        // Shutting down will lead to closing of this dialog
                        // and returning back to the application to start the
                        // shut down process. So we do not need to handle this.
                        this.RequestedApplicationShutdown = true;
                        this.UsernamePasswordValid = true;
                        this.SetDialogResult(false);
                    }
                    Error = initializeDataContextsResult.Error;
                    return;
                }

                // A new SyncManager is created on each attempt that reaches sync, and its handler
                // is attached before Sync starts.
                this.IsSyncing = true;
                this.SyncManager = new SyncManager();

                // Starts as Error, so a sync that never raises SyncFinished counts as a failure.
                DaldaVia.UI.Common.Sync.SyncResult syncResult = DaldaVia.UI.Common.Sync.SyncResult.Error;
                this.SyncManager.SyncFinished += (s, e) =>
                    {
                        // The handler writes the captured local variable, which is read once the
                        // awaited sync has completed.
                        syncResult = e.Result;
                    };

                // Dependency property reads verify the calling thread, so the manager is copied to
                // a local before the background lambda uses it.
                var sm = this.SyncManager;
                // The sync runs off the UI thread and is awaited, keeping the dialog responsive
                // while IsSyncing shows progress.
                await Task.Factory.StartNewWithCulture(() => sm.Sync(userAccountId, true));

                this.IsSyncing = false;
                // Only Success closes the dialog with true; any other result shows an alert, marks
                // a shutdown request and closes with false.
                if (syncResult == DaldaVia.UI.Common.Sync.SyncResult.Success)
                {
                    this.SetDialogResult(true);
                }
                else
                {
                    RadWindow.Alert("An error occurred during sync, please consult the log and retry initial account configuration");
                    this.RequestedApplicationShutdown = true;
                    this.SetDialogResult(false);
                }
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions, so the proceed
                // command is always re-enabled.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Called when property value changed
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null check keeps the event from being raised when nothing has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Validate username and password result. Additionally return the user account id.
        /// </summary>
        private class ValidateUsernameAndPasswordResult : Tuple<bool, Guid, string>
        {
            /// <summary>
            /// The Tuple base holds the same three values that the named properties expose.
            /// </summary>
            public ValidateUsernameAndPasswordResult(bool success, Guid userAccountId, string error)
                : base(success, userAccountId, error)
            {
                this.Success = success;
                this.UserAccountId = userAccountId;
                this.Error = error;
            }

            public bool Success { get; private set; }

            public Guid UserAccountId { get; private set; }

            public string Error { get; private set; }
        }

        /// <summary>
        /// Reports success or an error message, plus whether a database file made by this dialog
        /// exists at the path, which the caller keeps for retries.
        /// </summary>
        private class InitializeLocalDatabaseResult
        {
            public InitializeLocalDatabaseResult(bool success, string error, bool databaseCreated)
            {
                this.Success = success;
                this.Error = error;
                this.DatabaseCreated = databaseCreated;
            }

            public bool Success { get; private set; }

            public string Error { get; private set; }

            public bool DatabaseCreated { get; private set; }
        }

        /// <summary>
        /// ShutdownRequested is true only for a cancelled update; thrown exceptions report false.
        /// </summary>
        private class InitializeDataContextsResult
        {
            public InitializeDataContextsResult(bool success, string errorMessage, bool shutdownRequested)
            {
                this.Success = success;
                this.Error = errorMessage;
                this.ShutdownRequested = shutdownRequested;
            }

            public bool Success { get; private set; }

            public string Error { get; private set; }

            public bool ShutdownRequested { get; private set; }
        }
    }
}
