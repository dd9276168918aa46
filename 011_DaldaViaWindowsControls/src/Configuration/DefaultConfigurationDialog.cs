/*
 * Runs first-time account setup as a templated control whose ProceedLogin command drives the whole
 * flow. OnProceedLogin checks the credentials against the routing service, and when a Client
 * connection exists it creates and fills a local SQL Server Compact file. It then saves the
 * account into the application settings and opens the data contexts; with a Client connection it
 * also runs a first sync before setting the dialog result. Each step returns a small result object
 * with success, an error text and a flag, and the first failure ends the attempt by writing its
 * text to Error. IsBusy covers the whole run and disables the command, and
 * databaseFileCreatedByWizard carries over between attempts so a retry can reuse a file an earlier
 * attempt made.
 */
namespace DaldaVia.Windows.Controls.Configuration
{
  using System;
  using System.ComponentModel;
  using System.Data.Common;
  using System.Data.SqlServerCe;
  using System.Diagnostics.CodeAnalysis;
  using System.IO;
  using System.Linq;
  using System.ServiceModel;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using Data;
  using Data.Database;
  using Data.RoutingService;
  using Microsoft.Win32;
  using DaldaVia.UI.Common.Version;
  using DaldaVia.UI.Common;

  [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "Field is not disposable.")]
  public class DefaultConfigurationDialog : System.Windows.Controls.Control, IDataErrorInfo, INotifyPropertyChanged
  {
    #region dependency properties
    /// <summary>
    /// Username is a dependency property so the template can bind it, while the password is read
    /// directly from the PasswordBox part when login runs.
    /// </summary>
    public static readonly DependencyProperty UsernameProperty = DependencyProperty.Register("Username", typeof(string), typeof(DefaultConfigurationDialog), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Defaults to IdentifierHelper.DatabaseFileName in the constructor and is replaced by the path
    /// chosen in the browse command's save dialog.
    /// </summary>
    public static readonly DependencyProperty LocalDatabasePathProperty = DependencyProperty.Register("LocalDatabasePath", typeof(string), typeof(DefaultConfigurationDialog), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty EndpointNameProperty = DependencyProperty.Register("EndpointName", typeof(string), typeof(DefaultConfigurationDialog), new PropertyMetadata(string.Empty));

    public static readonly RoutedCommand BrowseLocalDatabasePathCommand = new RoutedCommand("BrowseLocalDatabasePath", typeof(DefaultConfigurationDialog));

    public static readonly RoutedCommand ProceedLoginCommand = new RoutedCommand("ProceedLoginCommand", typeof(DefaultConfigurationDialog));

    /// <summary>
    /// True for the whole run of OnProceedLogin, which makes OnCanProceedLogin report the command
    /// as not executable.
    /// </summary>
    public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(DefaultConfigurationDialog), new PropertyMetadata(false));

    /// <summary>
    /// Exposes the SyncManager used by the first sync; it is null until OnProceedLogin creates one.
    /// </summary>
    public static readonly DependencyProperty SyncManagerProperty = DependencyProperty.Register("SyncManager", typeof(UI.Common.SyncManager), typeof(DefaultConfigurationDialog), new PropertyMetadata(null));

    public static readonly DependencyProperty IsSyncingProperty = DependencyProperty.Register("IsSyncing", typeof(bool), typeof(DefaultConfigurationDialog), new PropertyMetadata(false));

    public static readonly DependencyProperty ShowAdvancedSettingsProperty = DependencyProperty.Register("ShowAdvancedSettings", typeof(bool), typeof(DefaultConfigurationDialog), new PropertyMetadata(false));

    public static readonly DependencyProperty HeaderTitleProperty = DependencyProperty.Register("HeaderTitle", typeof(string), typeof(DefaultConfigurationDialog), new PropertyMetadata(string.Empty));
    public static readonly DependencyProperty HeaderDescriptionProperty = DependencyProperty.Register("HeaderDescription", typeof(string), typeof(DefaultConfigurationDialog), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Kept in step with Error by the Error setter: true whenever Error is non-empty.
    /// </summary>
    public static readonly DependencyProperty HasErrorProperty = DependencyProperty.Register("HasError", typeof(bool), typeof(DefaultConfigurationDialog), new PropertyMetadata(false));

    /// <summary>
    /// Points the default style key at this type, so the control's template comes from a style
    /// keyed to DefaultConfigurationDialog; that template must provide a PasswordBox named
    /// PART_PasswordBox.
    /// </summary>
    static DefaultConfigurationDialog()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(DefaultConfigurationDialog), new FrameworkPropertyMetadata(typeof(DefaultConfigurationDialog)));
    }
    #endregion

    #region private class members
    PasswordBox passwordBox;
    private string error;
    /// <summary>
    /// Set from CreateLocalDatabase's result, so after an attempt that made the file a retry in the
    /// same dialog passes the "file already exists" check for that file.
    /// </summary>
    private bool databaseFileCreatedByWizard = false;
    private string databaseFilePathCreatedByWizard;
    private bool clientContextSeen = false;
    #endregion

    #region construction
    public DefaultConfigurationDialog()
    {
      this.CommandBindings.Add(new CommandBinding(BrowseLocalDatabasePathCommand, OnBrowseLocalDatabasePath));
      // Only ProceedLogin has a can-execute handler; browsing for a path stays available while
      // busy.
      this.CommandBindings.Add(new CommandBinding(ProceedLoginCommand, OnProceedLogin, OnCanProceedLogin));

      EndpointName = DaldaVia.UI.Common.IdentifierHelper.ConfigurationName;
      LocalDatabasePath = DaldaVia.UI.Common.IdentifierHelper.DatabaseFileName;
    }
    #endregion

    #region event handlers
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region public properties

    /// <summary>
    /// Static, so shared by every dialog instance: when set, they replace the default {Client,
    /// ClientOffline} lists passed to InitializeDataContext, and must be set before login runs to
    /// take effect.
    /// </summary>
    public static ConnectionType[] CreateContextTypes { get; set; }
    public static ConnectionType[] InitializeContextTypes { get; set; }

    public string Error
    {
      get { return this.error; }
      set
      {
        // An equal value returns early, so repeating the same message raises no PropertyChanged
        // and leaves HasError untouched.
        if (this.error != value)
        {
          this.error = value;
          this.OnPropertyChanged("Error");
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
    /// Set true once the routing service accepts the credentials and left true when a later step
    /// fails, so a caller can tell a credential failure from a setup failure.
    /// </summary>
    public bool UsernamePasswordValid
    {
      get;
      private set;
    }

    /// <summary>
    /// Set when data context initialization asks for shutdown or when the first sync fails; the
    /// dialog result is false in both cases.
    /// </summary>
    public bool RequestedApplicationShutdown
    {
      get;
      private set;
    }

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
      get { return (bool)GetValue(ShowAdvancedSettingsProperty); }
      set { SetValue(ShowAdvancedSettingsProperty, value); }
    }

    public UI.Common.SyncManager SyncManager
    {
      get { return (UI.Common.SyncManager)this.GetValue(SyncManagerProperty); }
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
    #endregion

    #region IDataErrorInfo
    /// <summary>
    /// Reports no per-property validation errors; the dialog's error text comes only through the
    /// Error property.
    /// </summary>
    public string this[string columnName]
    {
      get { return null; }
    }
    #endregion

    #region public methods
    public override void OnApplyTemplate()
    {
      // The direct cast throws if the part is some other type; OnProceedLogin reads the password
      // from this field.
      passwordBox = (PasswordBox)GetTemplateChild("PART_PasswordBox");
    }
    #endregion

    #region protected methods
    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion

    #region private class

    /// <summary>
    /// Derives from Tuple, so Item1, Item2 and Item3 hold the same values as Success, UserAccountId
    /// and Error.
    /// </summary>
    private class ValidateUsernameAndPasswordResult : Tuple<bool, Guid, string>
    {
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
    #endregion

    #region private methods
    /// <summary>
    /// Returns success with the account GUID from GetConnectionInformation, or failure with
    /// Guid.Empty and a resource message; every exception is caught, so callers only need to check
    /// Success.
    /// </summary>
    private static async Task<ValidateUsernameAndPasswordResult> ValidateUsernameAndPassword(string endpointAddress, string username, string servicePassword)
    {
      IRoutingService serviceProxy;
      try
      {
        serviceProxy = LegacyConnectionInformation.GetRoutingService(endpointAddress, username, servicePassword);

        // The blocking service call runs on a thread-pool task, so awaiting it keeps the UI thread
        // free.
        var connectionInformation = await Task.Factory.StartNew(() =>
        {
#pragma warning disable 612, 618
          // The obsolete-member warnings 612 and 618 are suppressed around this single call.
          return serviceProxy.GetConnectionInformation(username, servicePassword, false);
#pragma warning restore 612, 618
        });

        return new ValidateUsernameAndPasswordResult(success: true, userAccountId: connectionInformation.UserAccountId, error: string.Empty);
      }
      catch (EndpointNotFoundException ex)
      {
        DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, ex, "Could not connect to management service.");
        // An unreachable endpoint gets its own message, so the user is not told the password is
        // wrong.
        return new ValidateUsernameAndPasswordResult(success: false, userAccountId: Guid.Empty, error: Properties.Resources.DefaultConfigurationDialog_AuthenticationServiceUnreachable);
      }
      catch (Exception ex)
      {
        // Any other exception, including a fault returned by the service, is reported as invalid
        // credentials.
        DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, ex, "Username or password are not valid.");
        return new ValidateUsernameAndPasswordResult(success: false, userAccountId: Guid.Empty, error: Properties.Resources.DefaultConfigurationDialog_InvalidUserNameOrPassword);
      }
    }

    /// <summary>
    /// DatabaseCreated is copied into databaseFileCreatedByWizard by OnProceedLogin for the next
    /// attempt.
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
    /// Steps in order: reject an existing file the wizard did not make, reject an invalid path,
    /// dispose and clear open data contexts, create the folder, then build and fill the file if
    /// absent. Example: an attempt creates the file and a later step fails; the retry passes
    /// databaseFileCreated true, skips the existence check and the build, and returns success with
    /// DatabaseCreated still true.
    /// </summary>
    private static async Task<InitializeLocalDatabaseResult> CreateLocalDatabase(Guid userAccountId, string localDatabasePath, bool databaseFileCreated)
    {
      string clientConnectionString;

      // An existing file is an error only if this wizard did not create it; a file picked through
      // the save dialog's overwrite prompt also ends here.
      if (File.Exists(localDatabasePath) && !databaseFileCreated)
      {
        return new InitializeLocalDatabaseResult(success: false, error: Properties.Resources.DefaultConfigurationDialog_DataBaseFileAlreadyExists, databaseCreated: databaseFileCreated);
      }

      if (!ApplicationHelper.IsValidPath(localDatabasePath))
      {
        return new InitializeLocalDatabaseResult(success: false, error: Properties.Resources.DefaultConfigurationDialog_DataBaseFileInvalidPath, databaseCreated: databaseFileCreated);
      }

      // Close all database connections BEFORE deleting, otherwhise we get an access denied error.
      DataContextConnections.Current.Where(d => d.Initialized).ToList().ForEach(dcc => { dcc.DataContext.Dispose(); });
      // After this no data contexts are registered; InitializeDataContexts creates them again
      // later in the login flow.
      DataContextConnections.Current.Clear();

      // check if the directory specified exists, otherwhise create it
      try
      {
        var directoryName = Path.GetDirectoryName(localDatabasePath);
        if (!Directory.Exists(directoryName))
        {
          // CreateDirectory also creates any missing intermediate folders of the path.
          Directory.CreateDirectory(directoryName);
        }
      }
      catch (Exception ex)
      {
        DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, "message: {0} exception: {1}", ex.Message, ex);
        return new InitializeLocalDatabaseResult(success: false, error: ex.Message, databaseCreated: databaseFileCreated);
      }

      if (!File.Exists(localDatabasePath))
      {
        // create new database file
        try
        {
          SqlCeConnectionStringBuilder connectionStringBuilder = new SqlCeConnectionStringBuilder();
          connectionStringBuilder.DataSource = localDatabasePath;
          clientConnectionString = connectionStringBuilder.ConnectionString;

          // Creation and installation run on a background task; the flag below is set only when
          // that task completes without throwing.
          await Task.Factory.StartNew(() =>
          {
            SqlCompactDbClient.CreateDatabase(clientConnectionString, userAccountId);

            // Open a connection to database for installing read only tables (translations, properties, api, ...)
            var dataContextSettings = new DataContextSettings();
            // Settings for a client context on the new file: missing system objects and entities
            // are installed and the version check is turned off.
            dataContextSettings.DbClientSettings = new DbClientSettings
            {
              ConnectionString = clientConnectionString,
              ProviderName = "System.Data.SqlServerCe.4.0",
              TenantSchema = string.Empty,
              InstallMissingSystemObjects = true,
              UserAccountId = userAccountId
            };
            dataContextSettings.InstallMissingSystemEntities = true;
            dataContextSettings.DataContextType = DataContextType.Client;
            dataContextSettings.PerformVersionCheck = false;

            using (var dataContext = Data.DataContext.Create(dataContextSettings))
            {
              // Falls back to "en" when the application has no data model language.
              string culture = DaldaVia.UI.Common.DaldaViaApplication.Current.DataModelLanguage ?? "en";
              var installationManager = InstallationManager.Create(dataContext, null, culture);

              // Features are activated and installed only when UpdateCoordinator reports a check
              // is needed, using the feature list for the same culture.
              if (UpdateCoordinator.FeatureCheckRequired(false))
              {
                // Recorded as the upgrade records them on a local database: their model and data come from the
                // tenant with the first (initial) sync.
                installationManager.ActivateAndInstallFeatures(UpdateCoordinator.GetFeatures(culture, false).ToArray(), ComponentInstallationOptions.None);
              }
            }
          });
          databaseFileCreated = true;
        }
        catch (Exception ex)
        {
          DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, "message: {0} exception: {1}", ex.Message, ex);
          // The raw exception message is shown to the user, and databaseCreated keeps its entry
          // value because the exception skipped the assignment above.
          return new InitializeLocalDatabaseResult(success: false, error: ex.Message, databaseCreated: databaseFileCreated);
        }
      }

      return new InitializeLocalDatabaseResult(success: true, error: string.Empty, databaseCreated: databaseFileCreated);
    }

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

    /// <summary>
    /// Opens data contexts through the application, using the static type lists when they are set.
    /// A false return from InitializeDataContext ends in failure with shutdown requested; an
    /// exception gives the consult-log message without shutdown.
    /// </summary>
    private static InitializeDataContextsResult InitializeDataContexts()
    {
      // Initialize datacontext
      try
      {
        if (DaldaVia.UI.Common.DaldaViaApplication.Current.InitializeDataContext(true, CreateContextTypes ?? new[] { ConnectionType.Client, ConnectionType.ClientOffline }, InitializeContextTypes ?? new[] { ConnectionType.Client, ConnectionType.ClientOffline }, true))
        {
          // First throws when no ClientOffline connection is registered, and the catch below turns
          // that into the consult-log failure.
          var dataContext = DataContextConnections.Current.First(ddc => ddc.ConnectionType == ConnectionType.ClientOffline).DataContext;
          if (dataContext.Environment == null || dataContext.Environment.CurrentUser == null)
          {
            // The formatted flag shows what is missing: True means Environment is null, False
            // means only CurrentUser is null. This case is logged but still counts as success.
            string message = string.Format("AccountConfigurationWizard: Invalid Environment.CurrentUser ({0}).", dataContext.Environment == null);
            DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, message);
          }
        }
        else
        {
          // Legacy scenario (< 2.50): Faulty configuration that led to NoClientContextVersionInformationException, prompting the user to update the client database.
          // The cancellation has lead to a shutdown. The next time the application restarts, with the correct configuration, the initial configuration wizard
          // does not trigger, but the problem remains. Remedy: run the regular update (Everest 2.50).

          string message = "AccountConfigurationWizard: Could not initialize data contexts (cancelled update).";
          DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, message);
          // This log text is also what OnProceedLogin writes to Error after it has started the
          // shutdown.
          return new InitializeDataContextsResult(success: false, errorMessage: message, shutdownRequested: true);
        }
      }
      catch (Exception ex)
      {
        string message = Properties.Resources.DefaultConfigurationDialog_ConsultLog;
        DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, ex, "AccountConfigurationWizard: Could not initialize data contexts.");
        return new InitializeDataContextsResult(success: false, errorMessage: message, shutdownRequested: false);
      }
      return new InitializeDataContextsResult(success: true, errorMessage: null, shutdownRequested: false);
    }

    private void OnBrowseLocalDatabasePath(object sender, ExecutedRoutedEventArgs args)
    {
      args.Handled = true;
      var saveFileDialog = new SaveFileDialog();
      // Prefills the current path, starts in the user's Personal folder and appends ".tic" when no
      // extension is typed.
      saveFileDialog.FileName = this.LocalDatabasePath;
      saveFileDialog.CheckPathExists = true;
      saveFileDialog.CreatePrompt = false;
      saveFileDialog.DefaultExt = ".tic";
      saveFileDialog.Filter = Properties.Resources.DefaultConfigurationDialog_Filter;
      saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
      saveFileDialog.OverwritePrompt = true;
      var result = saveFileDialog.ShowDialog();
      // ShowDialog returns a nullable bool; only an explicit true changes the path, while
      // cancelling or closing keeps the old one.
      if (result != null && result.Value)
      {
        this.LocalDatabasePath = saveFileDialog.FileName;
      }
    }

    private void OnCanProceedLogin(object sender, CanExecuteRoutedEventArgs e)
    {
      // Prevents a second login from starting while one is still running, since OnProceedLogin
      // awaits and returns to the dispatcher midway.
      e.CanExecute = !this.IsBusy;
      e.Handled = true;
    }

    /// <summary>
    /// The flags are reset at the start so values from an earlier attempt do not carry over, and
    /// the finally clears IsBusy on every exit, early returns included.
    /// </summary>
    private async void OnProceedLogin(object sender, ExecutedRoutedEventArgs args)
    {
      this.IsBusy = true;
      this.RequestedApplicationShutdown = false;
      this.UsernamePasswordValid = false;
      try
      {
        // Captured before CreateLocalDatabase clears the connection list and kept for later
        // attempts, so both the database step and the sync decision use the state seen first.
        var hasClientContext = this.clientContextSeen || DataContextConnections.Current.Any(dcc => dcc.ConnectionType == ConnectionType.Client);
        this.clientContextSeen = hasClientContext;

        // Read on the UI thread before any await; the same value is later stored in the settings
        // as ServicePassword.
        var servicePassword = this.passwordBox.Password;

        // validate username and password using authentication service, proceed with login using existing login mechanism        
        var validateUsernameAndPasswordResult = await ValidateUsernameAndPassword(DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.ServiceEndpointAddress, this.Username, servicePassword);
        if (!validateUsernameAndPasswordResult.Success)
        {
          this.Error = validateUsernameAndPasswordResult.Error;
          return;
        }
        var userAccountId = validateUsernameAndPasswordResult.UserAccountId;
        this.UsernamePasswordValid = true;

        if (hasClientContext)
        {
          var localDatabasePath = LocalDatabasePath;
          var createdByWizard = this.databaseFileCreatedByWizard && string.Equals(this.databaseFilePathCreatedByWizard, localDatabasePath, StringComparison.OrdinalIgnoreCase);
          var initializeLocalDatabaseResult = await CreateLocalDatabase(userAccountId, localDatabasePath, createdByWizard);
          // Stored even when the step fails, so a file made in this attempt is accepted on the
          // next one.
          if (initializeLocalDatabaseResult.DatabaseCreated)
          {
            this.databaseFileCreatedByWizard = true;
            this.databaseFilePathCreatedByWizard = localDatabasePath;
          }
          if (!initializeLocalDatabaseResult.Success)
          {
            this.Error = initializeLocalDatabaseResult.Error;
            return;
          }
        }

        // store userAccountId in application settings
        DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.UserAccountId = userAccountId;
        DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.ServiceUser = Username;
        DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.ServicePassword = servicePassword;
        DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename = LocalDatabasePath;
        // A new DeviceId is generated on every pass that reaches this point, so a retry after a
        // later failure replaces the earlier one.
        DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.DeviceId = System.Guid.NewGuid();

        // dirty check to avoid showing welcome screen after successful login
        DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.StartupBehaviorConfigured = true;

        // Settings are saved before the data contexts are opened, so they persist even if
        // initialization or the sync fails afterwards.
        DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.Save();


        var initializeDataContextsResult = InitializeDataContexts();
        if (!initializeDataContextsResult.Success)
        {
          if (initializeDataContextsResult.ShutdownRequested)
          {
            // Shutdown path: ShutdownClean is called first, then the flags and a false dialog
            // result are set, and execution still continues to set Error and return.
            Application.Current.ShutdownClean(-1);
            UsernamePasswordValid = true;
            RequestedApplicationShutdown = true;
            this.SetDialogResult(false);
          }

          this.Error = initializeDataContextsResult.Error;
          return;
        }


        if (hasClientContext)
        {
          // initialize sync manager and synchronize
          this.IsSyncing = true;
          this.SyncManager = new UI.Common.SyncManager();
          // Starts at SyncInProgress and changes only when SyncFinished fires; if the event never
          // fires the value stays and the run is treated as failed.
          var result = UI.Common.Sync.SyncResult.SyncInProgress;
          this.SyncManager.SyncFinished += (s, e) => { result = e.Result; };
          // Local copy because a dependency property can only be read on the UI thread, while the
          // lambda runs on a background task.
          var syncManager = this.SyncManager;
          await DaldaVia.Common.TaskExtensions.StartNewWithCulture(Task.Factory, () =>
          {
            syncManager.Sync(userAccountId, true);
          });
          this.IsSyncing = false;

          // Only Success closes the dialog with true; any other result alerts the user, requests
          // shutdown and closes with false.
          if (result == UI.Common.Sync.SyncResult.Success)
          {
            this.SetDialogResult(true);
          }
          else
          {
            Telerik.Windows.Controls.RadWindow.Alert("An error occurred during sync, please consult the log and retry initial account configuration");
            RequestedApplicationShutdown = true;
            this.SetDialogResult(false);
          }
        }
        else
        {
          // Without a Client connection there is no local database or sync step, so the dialog
          // completes once the data contexts open.
          this.SetDialogResult(true);
        }
      }
      finally
      {
        this.IsBusy = false;
      }
    }
    #endregion
  }
}
