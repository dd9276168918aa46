/*
 * Main view model of the application shell: it wires the shell's command bindings and
 * application-wide event subscriptions, and drives startup through Initialize. Startup checks the
 * stored configuration, creates the framework modules, runs account configuration when no account
 * is set up and opens the data contexts using the static CreateContextTypes and
 * InitializeContextTypes. It then finishes on a background task that hands back to the dispatcher
 * to enable the UI, load the module list and raise Initialized. The same instance also runs Excel
 * exports and installs or uninstalls features from XAML feature files. IsEnabled and
 * ModalWindowsOpen are the state the view binds to for enabling and blocking interaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xaml;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Common.Modularity;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.WCF;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.UI.Shell.Blob;
using DaldaVia.UI.Shell.DefaultConfiguration;
using DaldaVia.UI.Shell.Options;
using DaldaVia.UI.Shell.Properties;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Wizard;
namespace DaldaVia.UI.Shell
{
    /// <summary>
    /// MEF creates a new instance for every import, because the creation policy is NonShared.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ShellViewModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Backing field for IsEnabled. It stays false until Initialize reaches one of the points
        /// where it enables the UI.
        /// </summary>
        bool enabled;
        /// <summary>
        /// Backing field for ModalWindowsOpen. The WindowsChangedEvent handler in the constructor
        /// recomputes it.
        /// </summary>
        bool modalWindowsOpen;
        string currentModuleTitle;
        ApplicationModule currentModule;

        #endregion

        #region Constructors

		/// <summary>
		/// Picks the connection types before any instance exists, so Initialize can pass them to
		/// InitializeDataContext.
		/// </summary>
		static ShellViewModel()
		{
			// With ServerContextOnly only the Input context is created. Otherwise both Processing
			// and Input are created.
			CreateContextTypes = MagicKeyHelper.ServerContextOnly ? new[] { ConnectionType.Input } : new[] { ConnectionType.Processing, ConnectionType.Input };
			// Only one context type is initialized eagerly: Input when ServerContextOnly is set,
			// otherwise Processing.
			InitializeContextTypes = new[] { MagicKeyHelper.ServerContextOnly ? ConnectionType.Input : ConnectionType.Processing };
			// The default is true. Outside code can change it through the public static setter.
			HandleSyncDeferral = true;
		}

    	/// <summary>
        /// Initializes a new instance of the <see cref="ShellViewModel"/> class.
        /// </summary>
        public ShellViewModel()
        {
            // Sets the name on the thread that owns this view model's dispatcher, so it can be
            // recognized in thread lists.
            Dispatcher.Thread.Name = "dispatcher";
            // Disable the application initially
            IsEnabled = false;
            // Initialize the commands
            Exit = new CommandBinding(DaldaViaCommands.Exit, (s, e) => Application.Current.ShutdownClean(), (s, e) => e.CanExecute = true);
            // Both blob commands work on the full data context of the default connection. Like the
            // other bindings here, its CanExecute always returns true, so the command is never
            // disabled.
            CheckBlobs = new CommandBinding(DaldaViaCommands.CheckBlobs, (s, e) => BlobCleanup.CheckBlobs(DataContextConnections.Default.FullDataContext), (s, e) => e.CanExecute = true);
            // Cleansing is not done in this process. DoCleansing only asks a separate service over
            // a named pipe to start it.
            DoCleansingCommandBinding = new CommandBinding(DaldaViaCommands.DoCleansing, (s, e) => this.DoCleansing(), (s, e) => e.CanExecute = true);
            FindUnreferencedBlobs = new CommandBinding(DaldaViaCommands.FindUnreferencedBlobs, (s, e) => BlobCleanup.FindUnreferencedBlobs(DataContextConnections.Default.FullDataContext), (s, e) => e.CanExecute = true);
            // Install and uninstall both begin with the same file picker, AskForFeatureFiles. They
            // differ only in what InstallationManager is asked to do with the chosen features.
            InstallFeatures = new CommandBinding(DaldaViaCommands.InstallFeatures, (s, e) => ShowInstallFeaturesDialog(), (s, e) => e.CanExecute = true);
            UninstallFeatures = new CommandBinding(DaldaViaCommands.UninstallFeatures, (s, e) => ShowUninstallFeaturesDialog(), (s, e) => e.CanExecute = true);

            // Event subscription
            EventAggregator.Instance.GetEvent<ModulesChangedEvent>().Subscribe(o => this.LoadModules());
            // Every export request published anywhere in the application is handled by
            // ExportEntityObjects on this instance.
            EventAggregator.Instance.GetEvent<ExportEvent>().Subscribe(ExportEntityObjects);
            // The payload of a copy-data-feed event is a URI string, and it is put on the
            // clipboard as text.
            EventAggregator.Instance.GetEvent<CopyDataFeedEvent>().Subscribe(uri => System.Windows.Clipboard.SetText(uri));
            // Recomputes ModalWindowsOpen each time the set of open windows changes, by counting
            // the windows whose Content is a ModalWindow.
            EventAggregator.Instance.GetEvent<WindowsChangedEvent>().Subscribe(o =>
                                                                               {
                                                                                   // With only one window open (normally the main
                                                                                   // window) no modal can be open, so the scan is
                                                                                   // skipped.
                                                                                   if (Application.Current.Windows.Count > 1)
                                                                                   {
                                                                                       int modals = 0;

                                                                                       // The window collection is locked while it is
                                                                                       // enumerated, so other code that locks the same
                                                                                       // SyncRoot cannot change it during the loop.
                                                                                       lock (Application.Current.Windows.SyncRoot)
                                                                                           foreach (Window window in Application.Current.Windows)
                                                                                           {
                                                                                               if (window.Content is ModalWindow)
                                                                                                   modals++;
                                                                                           }
                                                                                       // For example, the main window plus one modal gives
                                                                                       // modals = 1, so the property becomes true. The main
                                                                                       // window plus a window whose Content is something
                                                                                       // else gives 0, so it becomes false.
                                                                                       ModalWindowsOpen = modals > 0;
                                                                                   }
                                                                                   else
                                                                                   {
                                                                                       ModalWindowsOpen = false;
                                                                                   }
                                                                               });

            // The collection must exist before LoadModules runs, because LoadModules clears it and
            // refills it.
            ApplicationModules = new ObservableCollection<ShellModuleViewModel>();            
            ShowOptionsDialogCommandBinding = new CommandBinding(DaldaViaCommands.ShowOptionsDialog, (o, e) => this.ShowOptionsDialog(), (o, e) => e.CanExecute = true);
            // Checking for a newer version is left to whichever subscriber handles
            // UpdateSoftwareVersionEvent. The event is published with a null payload.
            GetNewestVersion = new CommandBinding(DaldaViaCommands.GetNewestVersion, (o, e) => EventAggregator.Instance.GetEvent<UpdateSoftwareVersionEvent>().Publish(null), (o, e) => e.CanExecute = true);
            // Both sync commands publish the same event with opposite flags. This one only opens
            // the sync dialog and does not start a sync.
            ShowSyncDialog = new CommandBinding(DaldaViaCommands.ShowSyncDialog, (o, e) => EventAggregator.Instance.GetEvent<TriggerSyncEvent>().Publish(new TriggerSyncEventArgs() { TriggerSync = false, ShowSyncDialog = true }), (o, e) => e.CanExecute = true);
            // Starts a sync directly without showing the dialog. It is the counterpart of
            // ShowSyncDialog above.
            Sync = new CommandBinding(DaldaViaCommands.StartSync, (o, e) => EventAggregator.Instance.GetEvent<TriggerSyncEvent>().Publish(new TriggerSyncEventArgs() { TriggerSync = true, ShowSyncDialog = false }), (o, e) => e.CanExecute = true);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by OnInitialized once the dispatcher part of startup has loaded the modules.
        /// </summary>
        public event EventHandler<EventArgs> Initialized;
        /// <summary>
        /// Raised after every LoadModules run, and also on demand through
        /// PublishModulesUpdatedEvent.
        /// </summary>
        public event EventHandler<EventArgs> ModulesUpdated;
        #endregion

        #region Properties

        /// <summary>
        /// The connection types whose data contexts InitializeDataContext creates. Set in the
        /// static constructor.
        /// </summary>
        public static ConnectionType[] CreateContextTypes { get; set; }
        /// <summary>
        /// The subset of connection types that InitializeDataContext initializes at startup. Set in
        /// the static constructor.
        /// </summary>
        public static ConnectionType[] InitializeContextTypes { get; set; }

		public static bool HandleSyncDeferral { get; set; }

        /// <summary>
        /// The type name of the module the shell selects first when it is among the loaded ones (-m on the command
        /// line); null selects the first one.
        /// </summary>
        public static string ModuleToLoad { get; set; }

        public CommandBinding Exit { get; private set; }
        public CommandBinding CheckBlobs { get; private set; }
        public CommandBinding DoCleansingCommandBinding { get; private set; }
        public CommandBinding FindUnreferencedBlobs { get; private set; }
        public CommandBinding InstallFeatures { get; private set; }
        public CommandBinding UninstallFeatures { get; private set; }
        public CommandBinding ShowOptionsDialogCommandBinding { get; private set; }
        public CommandBinding GetNewestVersion { get; private set; }
        public CommandBinding ShowSyncDialog { get; private set; }
        public CommandBinding Sync { get; private set; }
        public CommandBinding BeginImpersonate { get; private set; }
        public CommandBinding EndImpersonate { get; private set; }

        /// <summary>
        /// Filled by LoadModules in SortOrder order, possibly followed by a synthesized
        /// Administration entry. Each ModulesChangedEvent rebuilds it.
        /// </summary>
        public ObservableCollection<ShellModuleViewModel> ApplicationModules { get; set; }

        /// <summary>
        /// Gets or sets the module instances.
        /// </summary>
        /// <value>The module instances.</value>
        private Dictionary<Guid, ApplicationModule> moduleInstances = new Dictionary<Guid, ApplicationModule>();
        /// <summary>
        /// Only replacing the whole dictionary raises a change notification. Adding or removing
        /// entries through the getter notifies nobody.
        /// </summary>
        public Dictionary<Guid, ApplicationModule> ModuleInstances
        {
            get { return moduleInstances; }
            set
            {
                moduleInstances = value;
                OnPropertyChanged("ModuleInstances");
            }
        }
        /// <summary>
        /// Gets a value indicating whether the controls interacting with the application should be enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return enabled; }
            // Only this class can change it. Initialize sets it to true after a successful start,
            // when configuration ends with an invalid password, and in its failure handler.
            private set { enabled = value; OnPropertyChanged("IsEnabled"); }
        }

        public bool ModalWindowsOpen
        {
            get { return modalWindowsOpen; }
            // Written only by the WindowsChangedEvent handler.
            private set { modalWindowsOpen = value; OnPropertyChanged("ModalWindowsOpen"); }
        }

        /// <summary>
        /// Gets or sets the current module title (of the module that is currently shown).
        /// </summary>
        /// <remarks>This name should be the Friendly Name that's displayed to the user. This name may change depending on the current language.</remarks>
        public string CurrentModuleTitle
        {
            get { return currentModuleTitle; }
            // Notifies on every set, even when the value does not change.
            set { currentModuleTitle = value; OnPropertyChanged("CurrentModuleTitle"); }
        }

        /// <summary>
        /// Gets or sets the current module.
        /// </summary>
        /// <value>The current module.</value>
        public ApplicationModule CurrentModule
        {
            get { return currentModule; }
            set
            {
                // Raises a change notification only when the new value differs from the current
                // one.
                if (currentModule != value)
                {
                    currentModule = value;
                    OnPropertyChanged("CurrentModule");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether connection to server is defined.
        /// </summary>
        public bool ConnectionDefined
        {
            get
            {
                // True only when both the service user and the client database file name are
                // non-empty. The value is not cached, so Initialize raises its change notification
                // itself after configuration succeeds.
                return !string.IsNullOrEmpty(DaldaViaApplication.Current.ApplicationSettings.ServiceUser) &&
                    !string.IsNullOrEmpty(DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Public way for outside callers to raise ModulesUpdated. It does the same as
        /// OnOnModulesUpdated.
        /// </summary>
        public void PublishModulesUpdatedEvent()
        {
            if (ModulesUpdated != null)
            {
                ModulesUpdated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // First test, if the configuration exists. It may be corruped because of an update.
            if (!string.IsNullOrEmpty(DaldaViaApplication.Current.ApplicationSettings.ServiceUser) &&
                !string.IsNullOrEmpty(DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename) &&
                DaldaViaApplication.Current.ApplicationSettings.LastSyncDate == DateTime.MinValue)
            {
                // A user and a database are set but no sync has ever been recorded. The
                // configuration is treated as broken, and the user chooses between wiping it and
                // quitting.
                if (MessageBox.Show(Application.Current.MainWindow,
                                    string.Format(Resources.Application_ConfigurationCorrupted,
                                                  DaldaViaApplication.Current.ApplicationSettings.
                                                      ClientDatabaseFilename),
                                    Resources.Application_ConfigurationCorruptedTitle, MessageBoxButton.YesNo) ==
                    MessageBoxResult.Yes)
                {
                    // Delete the old database file.
                    if (File.Exists(DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename))
                    {
                        // The blob directory is derived from the database path, so the path is
                        // read before the file is deleted. Both are removed only when the database
                        // file exists.
                        var blobDirectory = IdentifierHelper.CreateBlobDirectoryFromDatabaseLocation(DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename);
                        File.Delete(DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename);
                        if (Directory.Exists(blobDirectory))
                            Directory.Delete(blobDirectory, true);
                    }

                    // Clear the configuration
                    DaldaViaApplication.Current.ApplicationSettings.ServiceUser = string.Empty;
                    // Clearing these makes the user or database test below come out empty, so the
                    // configuration step runs again in the same call.
                    DaldaViaApplication.Current.ApplicationSettings.ServicePassword = string.Empty;
                    DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename = string.Empty;
                }
                else
                {
                    // The user declined the reset, so startup stops before any module or data
                    // context is touched.
                    Application.Current.ShutdownClean();
                    return;
                }
            }

            // Initialize all framework modules
            foreach (var item in CompositionCatalog.Current.GetExports<FrameworkModule, FrameworkModuleMetadata>())
            {
                // Only exports that have not been created yet are touched. Reading Value makes MEF
                // instantiate the framework module, and the local variable exists only to force
                // that.
                if (!item.IsValueCreated)
                {
                    var frameworkModule = item.Value;
                }
            }

            // Configure the application, if it's not configured
            if (string.IsNullOrEmpty(DaldaViaApplication.Current.ApplicationSettings.ServiceUser) ||
                string.IsNullOrEmpty(DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename))
            {
                // When no IAccountConfigurator is exported, a DefaultConfigurator is used instead.
                var accountConfigurator = CompositionCatalog.Current.GetExportedValueOrDefault<IAccountConfigurator>() ?? new DefaultConfigurator();
                var result = accountConfigurator.PerformConfiguration();
                // Success needs a result that ran to completion, did not fail and holds a valid
                // user and password. Only then does startup go on.
                if (result != null && result.UserPasswordValid && result.RanToCompletion && !result.Failed)
                {
                    // The data context for Input and Processing will be initialized properly below.
                    OnPropertyChanged("ConnectionDefined");
                    // Stamping LastSyncDate means the corrupted-configuration test at the top of
                    // this method no longer matches this account on the next start.
                    DaldaViaApplication.Current.ApplicationSettings.LastSyncDate = DateTime.Now;
                    DaldaViaApplication.Current.ApplicationSettings.Save();
                    // filepath might have changed, so just to be sure
                    foreach (var connectionToClose in DataContextConnections.Current)
                        if (connectionToClose.Initialized)
                        {
                            connectionToClose.DataContext.Dispose();
                            connectionToClose.DataContext = null;
                        }

                    DataContextConnections.Current.Clear();


                    // Initialize again
                    if (!DaldaViaApplication.Current.InitializeDataContext(false, CreateContextTypes, InitializeContextTypes))
                    {
                        Logger.Write(LogLevel.Error, "Re-Initialization of data context failed.");
                    }
                }
                else
                {
                    // A null, unfinished or failed configuration shuts the application down with
                    // exit code -1. A completed configuration with an invalid password only
                    // enables the UI. Both cases return without loading modules.
                    if (result == null || !result.RanToCompletion || result.Failed) // Application was not configured
                    {
                        Logger.Write(LogLevel.Info, "Initial configuration was not finished.");
                        if (Application.Current != null)
                        {
                            Application.Current.ShutdownClean(-1);
                        }
                    }
                    else
                    {
                        IsEnabled = true;
                    }
                    return;
                }
            }

            // Initialize the web service

            try
            {
                // The account id is looked up only once: the first time it is fetched from the
                // routing service with the stored credentials and then saved.
                if (DaldaViaApplication.Current.ApplicationSettings.UserAccountId == Guid.Empty)
                {
                    var webService = DaldaViaApplication.Current.CreateRoutingService();
                    var connectionInformation = webService.GetConnectionInformation(DaldaViaApplication.Current.ApplicationSettings.ServiceUser,
                                                                                    DaldaViaApplication.Current.ApplicationSettings.ServicePassword);
                    DaldaViaApplication.Current.ApplicationSettings.UserAccountId = connectionInformation.UserAccountId;
                    DaldaViaApplication.Current.ApplicationSettings.Save();
                }

                // This time a failed context initialization is fatal, and the application exits
                // with code -1.
                if (!DaldaViaApplication.Current.InitializeDataContext(true, CreateContextTypes, InitializeContextTypes))
                {
                    Application.Current.ShutdownClean(-1);
                    return;
                }

                if (DataContextConnections.ApplicationClient != null)
                {
                    // The server context is warmed up only if the client model has APP_UserDetail
                    // with an InitializeServerContextOnStartup property and the current user's
                    // value for it is true. The "as bool? == true" test treats null and
                    // non-boolean values as false.
                    if (DataContextConnections.ApplicationServer != null
                        && DataContextConnections.ApplicationClient.DataContext.Model.Entities.Contains("APP_UserDetail")
                        && DataContextConnections.ApplicationClient.DataContext.Model.Entities["APP_UserDetail"].Properties.Contains("InitializeServerContextOnStartup")
                        && DataContextConnections.ApplicationClient.DataContext.Environment != null
                        && DataContextConnections.ApplicationClient.DataContext.Environment.CurrentUser != null
                        && DataContextConnections.ApplicationClient.DataContext.Environment.CurrentUser.GetMember("InitializeServerContextOnStartup") as bool? == true)
                    {
                        // The warm-up runs on a background task and nothing waits for it. Its
                        // exceptions only reach DebugWriteExceptions.
                        Task.Factory.StartNewWithCulture(() => DataContextConnections.ApplicationServer.Initialize()).DebugWriteExceptions();
                    }

                    // The retry hooks show progress in the status bar. For example, the second of
                    // five attempts shows the retry message formatted with 2 and 5, and a
                    // completed retry resets the status bar to Ready with empty text.
                    DataContextConnections.ApplicationClient.WithFullDataContext(dc =>
                                                                                 {
                                                                                     dc.DbClient.RetryStrategy.Retry += (sender, e) => EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(string.Format(Resources.Shell_RetryDatabaseOperation, e.Attempt, e.TotalAttempts), StatusMessageType.Busy));
                                                                                     dc.DbClient.RetryStrategy.RetryCompleted += (sender, e) => EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(string.Empty, StatusMessageType.Ready));
                                                                                 });
                }

                // Blob encryption is initialized off the UI thread. The rest runs through
                // Dispatcher.BeginInvoke because it changes bound properties and the module
                // collection and starts UI services.
                Task.Factory.StartNewWithCulture(() =>
                                     {
                                         DaldaViaApplication.Current.InitializeBlobEncryption();
                                         Dispatcher.BeginInvoke(new Action(() =>
                                                                               {
                                                                                   // Order matters here: the message service starts,
                                                                                   // then the UI is enabled, then the modules load,
                                                                                   // then Initialized is raised once the module list
                                                                                   // exists.
                                                                                   DaldaViaApplication.Current.StartMessageService();


                                                                                   // Enable the application as user has been logged on
                                                                                   IsEnabled = true;

                                                                                   // Now load the modules...
                                                                                   LoadModules();

                                                                                   // And notify the subscribers that the application is loaded
                                                                                   OnInitialized();

                                                                                   // The last-sync status message is shown only when
                                                                                   // the default connection has been initialized.
                                                                                   if (DataContextConnections.Default.Initialized == true)
                                                                                   {


                                                                                       DataContextConnections.Default.WithFullDataContext(dc =>
                                                                                                        {
                                                                                                            // Looks up the sync client registered for this
                                                                                                            // device id. When there is none, no status message
                                                                                                            // is shown.
                                                                                                            var syncClient = dc.DbClient.GetActiveSyncClient(DaldaViaApplication.Current.ApplicationSettings.DeviceId);

                                                                                                            if (syncClient != null)
                                                                                                            {
                                                                                                                // LastSuccessfulSync is converted to local time
                                                                                                                // before it is formatted into the status message.
                                                                                                                var statusMessageText = string.Format(Resources.StatusMessage_LastSyncDate, syncClient.LastSuccessfulSync.ToLocalTime());
                                                                                                                EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(statusMessageText, StatusMessageType.Information));
                                                                                                            }
                                                                                                        });
                                                                                   }
                                                                               }));
                                     }).DebugWriteExceptions();
            }
            catch (Exception ex)
            {
                // Only exceptions thrown before the background task starts end up here. The UI is
                // enabled, the error is logged and shown, and the application exits with code -1.
                IsEnabled = true;
                Logger.Write(LogLevel.Fatal, ex);
                ErrorDialog.ShowErrorMessage(ex.Message, ex.ToString(), TextWrapping.NoWrap, true, null);

                Application.Current.ShutdownClean(-1);
            }
        }


        /// <summary>
        /// Raised on the dispatcher thread at the end of startup, after LoadModules.
        /// </summary>
        protected virtual void OnInitialized()
        {
            if (Initialized != null)
                Initialized(this, new EventArgs());
        }

        /// <summary>
        /// Called at the end of every LoadModules run.
        /// </summary>
        protected virtual void OnOnModulesUpdated()
        {
            if (ModulesUpdated != null)
                ModulesUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Lets the user pick one or more existing feature files. Cancelling returns an empty
        /// array, never null, so callers only need to check the count.
        /// </summary>
        private static string[] AskForFeatureFiles()
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = Resources.InstallFeatures_Filter;
            dialog.Multiselect = true;
            dialog.CheckFileExists = true;
            var result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                return dialog.FileNames;
            }
            else
            {
                return new string[] { };
            }
        }

        /// <summary>
        /// Builds an Excel file from the event's items. A normal export asks for the destination
        /// and template through a wizard. A quick export writes to a temporary file without a
        /// template. Either way the export runs behind a progress dialog, and the file is opened if
        /// that dialog closes with a true result.
        /// </summary>
        private void ExportEntityObjects(ExportEventArgs exportEventArgs)
        {
            var exportPath = String.Empty;
            string exportTemplate = null;
            var useTemplate = false;
            // The count of these items becomes the progress maximum below.
            var exportEnabled = exportEventArgs.Items;

            var canceled = false;
            if (!exportEventArgs.QuickExport)
            {
                try
                {
                    var modalWindow = new ModalWindow();
                    var wizardViewWindow = CompositionCatalog.Current.GetExportedValue<WizardViewWindow>();

                    // The wizard layout is loaded from a XAML resource embedded in the export
                    // assembly. If the resource is missing, the method returns silently and no
                    // export happens.
                    using (var xamlStream = typeof(Export.ExportWizardViewModel).Assembly.GetManifestResourceStream("DaldaVia.UI.Export.ExportWizard.xaml"))
                    {
                        if (xamlStream != null)
                        {
                            modalWindow.Width = 700;
                            modalWindow.Height = 500;

                            // The wizard view model receives the items so the wizard can work with
                            // the entities being exported.
                            var view = new WizardViewModel<DaldaVia.UI.Export.ExportWizardViewModel>(xamlStream, true);
                            view.UnderlyingViewModel.EntityObjects = exportEventArgs.Items;

                            wizardViewWindow.ViewModel = view;
                            modalWindow.Content = wizardViewWindow;
                            modalWindow.ShowDialog();

                            // Only a true DialogResult takes over the destination, template path
                            // and template flag. Closing or cancelling the wizard marks the export
                            // as canceled.
                            if (modalWindow.DialogResult != null && modalWindow.DialogResult.Value)
                            {
                                exportPath = view.UnderlyingViewModel.DestinationPath;
                                exportTemplate = view.UnderlyingViewModel.TemplatePath;
                                useTemplate = view.UnderlyingViewModel.UseTemplate;
                            }
                            else
                            {
                                canceled = true;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorDialog.ShowErrorMessage(ex);
                    Logger.Write(LogLevel.Error, "Error while trying exporting to excel: " + ex.Message);
                }
            }
            else
            {
                // GetTempFileName creates and returns a temporary file name, and ".xlsx" is
                // appended to it. For example, a temp name ending in ".tmp" becomes "….tmp.xlsx",
                // which is a different file from the one GetTempFileName created.
                exportPath = Path.GetTempFileName() + ".xlsx";
                useTemplate = false;
                exportTemplate = null;
            }

            if (!canceled)
            {
                var dialog = new DaldaVia.Windows.Controls.ModalWindow { Title = Resources.QuickExport_Title };
                var dialogContent = new DaldaVia.UI.Common.Dialogs.ProgressDialog();
                dialog.Content = dialogContent;
                dialogContent.Minimum = 0;
                // Maximum is the item count. The exporter's progress callback sets Value, so the
                // bar runs from 0 up to that count.
                dialogContent.Maximum = exportEnabled.Count();

                var cancellation = new CancellationTokenSource();

                // The caller's cultures are captured here and applied inside the task. A task runs
                // on a pool thread, which would otherwise format numbers and dates with that
                // thread's own culture.
                var culture = Thread.CurrentThread.CurrentCulture;
                var uiCulture = Thread.CurrentThread.CurrentUICulture;

                // The task is created but not started in this method. It is handed to the progress
                // dialog together with its cancellation source.
                var t = new Task(() =>
                                     {
                                         Thread.CurrentThread.CurrentCulture = culture;
                                         Thread.CurrentThread.CurrentUICulture = uiCulture;

                                         if (useTemplate)
                                         {
                                             // The template branch passes the list name unchanged.
                                             // The branch below passes a null template and falls
                                             // back to "Export Data" when the list name is empty.
                                             DaldaVia.Data.Export.Excel.XlsxExporter2.ExportToFile(exportTemplate, exportPath, exportEventArgs.Items, exportEventArgs.ListDefinition.Columns.Where(c => c is BoundCell).Cast<BoundCell>(), exportEventArgs.ExportFilterForm, exportEventArgs.ListDefinition.Filter, exportEventArgs.FilterObject, exportEventArgs.Parameters, exportEventArgs.ListName, c => Dispatcher.Invoke(new Action(() => dialogContent.Value = c)), cancellation.Token);
                                         }
                                         else
                                         {
                                             DaldaVia.Data.Export.Excel.XlsxExporter2.ExportToFile(null, exportPath, exportEventArgs.Items, exportEventArgs.ListDefinition.Columns.Where(c => c is BoundCell).Cast<BoundCell>(), exportEventArgs.ExportFilterForm, exportEventArgs.ListDefinition.Filter, exportEventArgs.FilterObject, exportEventArgs.Parameters, string.IsNullOrEmpty(exportEventArgs.ListName) ? "Export Data" : exportEventArgs.ListName, c => Dispatcher.Invoke(new Action(() => dialogContent.Value = c)), cancellation.Token);
                                         }

                                         // OnFinished is called only when the export was not
                                         // cancelled. Progress and finish both go through
                                         // Dispatcher.Invoke because the dialog belongs to the UI
                                         // thread.
                                         if (!cancellation.IsCancellationRequested)
                                             Dispatcher.Invoke(new Action(() => dialogContent.OnFinished()));
                                     }, cancellation.Token);

                // Runs only if the task faults. It runs on the synchronization context captured
                // here, so it can show a dialog. Each inner exception is logged, and the first one
                // is shown.
                t.ContinueWith(task =>
                                   {
                                       task.Exception.InnerExceptions.ToList().ForEach(
                                           ex => Logger.Write(LogLevel.Warn, ex, "TASK EXCEPTION."));
                                       if (task.Exception != null && task.Exception.InnerException != null)
                                       {
                                           ErrorDialog.ShowErrorMessage(task.Exception.InnerException);
                                       }
                                   },
                               CancellationToken.None,
                               TaskContinuationOptions.OnlyOnFaulted,
                               TaskScheduler.FromCurrentSynchronizationContext());

                dialogContent.Task = t;
                dialogContent.Cancellation = cancellation;

                dialog.ShowDialog();

                // A true dialog result opens the exported file through Process.Start, which uses
                // the program associated with the file's extension.
                if (dialog.DialogResult != null && dialog.DialogResult.Value)
                {
                    Process.Start(exportPath);
                }
            }
        }

        /// <summary>
        /// Loads the modules.
        /// </summary>
        private void LoadModules()
        {
            // Admin rights and the concrete context type decide which modules are offered. Only a
            // context that is exactly a DataContext gets the full set.
            var isAdmin = DataContextConnections.Default.DataContext.UserHasAdminRole();
            var isDataContext = DataContextConnections.Default.DataContext is DataContext;

            // Clear the modules list
            ApplicationModules.Clear();
            // Load all modules
            var modules = DataContextConnections.Default.DataContext.Select("From M In UIModule Select M").OrderBy(m => (decimal)m.GetMember("SortOrder")).Select(x => new ShellModuleViewModel(DataContextConnections.Default, x)).Where(m => m.TypeName != "DaldaVia.UI.Modules.Administration.AdministrationModule" | isAdmin);

            if (!isDataContext)
            {
                // Contexts that are not DataContext also lose the Administration, SignalTracker
                // and TimesheetCalendar modules.
                modules = modules.Where(m => m.TypeName != "DaldaVia.UI.Modules.Administration.AdministrationModule" && m.TypeName != "DaldaVia.UI.Modules.SignalTracker.SignalTrackerModule" && m.TypeName != "DaldaVia.UI.Modules.TimesheetCalendar.TimesheetCalendarModule");
            }

            // The modules are materialized in SortOrder order and appended to the collection that
            // was cleared above.
            modules.ToList().ForEach(m => ApplicationModules.Add(m));

            // An admin on a DataContext always gets an Administration entry. If no row for it
            // exists, one is built in memory and appended after the queried modules, whatever its
            // SortOrder value.
            if (ApplicationModules.Count(m => m.TypeName == "DaldaVia.UI.Modules.Administration.AdministrationModule") == 0 & isAdmin & isDataContext)
            {
                var module = DataContextConnections.Default.DataContext.Model.Entities["UIModule"].CreateEntityObject<EntityObject>();
                module.SetMember("UIModuleName", "Administration");
                module.SetMember("UIModuleInvariantFriendlyName", Resources.App_AdministrationModule);
                module.SetMember("UIModuleTypeName", "DaldaVia.UI.Modules.Administration.AdministrationModule");
                // The value 2000 is only stored on the synthesized entity. It does not change its
                // place in the list, because it is added after the sorted modules.
                module.SetMember("SortOrder", 2000);
                ApplicationModules.Add(new ShellModuleViewModel(DataContextConnections.Default, module));
            }
            // ModulesUpdated is raised after the collection holds its final contents.
            OnOnModulesUpdated();
        }

        private void DoCleansing()
        {
            // Connects over a named pipe whose name IdentifierHelper builds from the orchestrator
            // name.
            var factory = new ChannelFactory<Common.Interfaces.ISyncCleansingOrchestrator>(new NetNamedPipeBinding(), new EndpointAddress(IdentifierHelper.CreatePipeName("SignalTracker.SyncCleansingOrchestrator", true)));
            try
            {
                // WCFHelper.Using runs the single InitializeCleansing call on a client created
                // from the factory. Any exception, including a failed connection, is shown to the
                // user.
                WCFHelper.Using(factory, client => client.InitializeCleansing());
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        private void ShowOptionsDialog()
        {
            var view = CompositionCatalog.Current.GetExportedValue<OptionView>();
            // The options view comes from the composition catalog and is hosted in a 650×500 modal
            // window.
            var win = new ModalWindow() { Width = 650, Height = 500, Content = view, Header = Resources.Option_Title, };
            win.ShowDialog();
            // Nothing is saved or announced unless the dialog closes with a true result.
            if (win.DialogResult != null && win.DialogResult.Value)
            {
                // Saving comes first, so the notifications below go out after the new settings are
                // stored.
                view.Model.Save();

                // It's time to publish an ApplicationSettingsChanged message so that other participating applications are aware of the change.
                EventAggregator.Instance.GetEvent<ApplicationSettingsChangedEvent>().Publish(null);

                // Exception for the Application message service
                DaldaViaApplication.Current.ExecuteService(ams => ams.OnApplicationConfigurationChanged());
                // Processing Client-specific changes can happen everytime.
                EventAggregator.Instance.GetEvent<ProcessingClientChangedEvent>().Publish(null);
            }
        }


        private void ShowInstallFeaturesDialog()
        {
            try
            {
                // An empty selection skips both the confirmation and the install. The requery at
                // the end still runs.
                var fileNames = AskForFeatureFiles();
                if (fileNames.Count() > 0)
                {
                    var confirmed = false;
                    // The flag is set in the Closed callback and read right after Confirm, so this
                    // relies on Confirm returning only once the dialog has closed.
                    RadWindow.Confirm(new DialogParameters { Content = Resources.Shell_ConfirmFeatureInstallation + "\n" + String.Join("\n", fileNames), Header = Resources.Shell_ConfirmInstallationTitle, Closed = (o, e) => confirmed = e.DialogResult != null && e.DialogResult.Value });

                    if (confirmed)
                    {
                        // Each file must parse to an InstallationGroup. For any other root object
                        // the "as" cast yields null, the Components access throws, and the error
                        // is shown by the catch below. Files are read with the system default
                        // encoding.
                        var features = (from f in fileNames
                                        let @group = XamlServices.Parse(File.ReadAllText(f, Encoding.Default)) as InstallationGroup
                                        from feature in @group.Components.OfType<Feature>()
                                        select feature).ToArray();

                        if (features.Count() > 0)
                        {
                            // Features are installed through the first Input connection. First
                            // throws if there is none, and that error ends up in the catch below.
                            var connection = DataContextConnections.Current.First(d => d.ConnectionType == ConnectionType.Input);
                            // System mode is switched on only for the install call and switched
                            // off right after it.
                            connection.FullDataContext.EnableSystemMode();
                            InstallationManager.Create(connection.FullDataContext, null, DaldaViaApplication.Current.DataModelLanguage).ActivateAndInstallFeatures(features);
                            connection.FullDataContext.DisableSystemMode();
                        }
                        // The completion alert is shown even when the files contained no Feature
                        // components.
                        RadWindow.Alert(Resources.Shell_InstallFeaturesCompleted);
                    }
                }
                // Makes WPF ask all commands again whether they can run, so command-bound controls
                // refresh after the install.
                CommandManager.InvalidateRequerySuggested();
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Same flow as the install dialog (pick files, confirm, parse, run against the Input
        /// connection), but the parsed features are passed to RemoveFeatures.
        /// </summary>
        private void ShowUninstallFeaturesDialog()
        {
            try
            {
                var fileNames = AskForFeatureFiles();
                if (fileNames.Count() > 0)
                {
                    var confirmed = false;
                    // As with install, the confirmed flag is read right after Confirm returns, so
                    // it relies on the dialog having closed by then.
                    RadWindow.Confirm(new DialogParameters { Header = Resources.Shell_ConfirmUninstallationTitle, Content = Resources.Shell_ConfirmFeatureUninstallation + "\n" + String.Join("\n", fileNames), Closed = (o, e) => confirmed = e.DialogResult != null && e.DialogResult.Value });
                    if (confirmed)
                    {
                        // Unlike the install path, files are read without an explicit encoding, so
                        // File.ReadAllText's own encoding detection applies.
                        var features = (from f in fileNames
                                        let @group = XamlServices.Parse(File.ReadAllText(f)) as InstallationGroup
                                        from feature in @group.Components.OfType<Feature>()
                                        select feature).ToArray();

                        if (features.Count() > 0)
                        {
                            // Uses the first Input connection. First throws if there is none, and
                            // the catch shows that error.
                            var connection = DataContextConnections.Current.First(d => d.ConnectionType == ConnectionType.Input);
                            connection.FullDataContext.EnableSystemMode();
                            // The removal runs in system mode, which is switched on just before
                            // this call and off right after it.
                            InstallationManager.Create(connection.FullDataContext, null, DaldaViaApplication.Current.DataModelLanguage).RemoveFeatures(features, true);
                            connection.FullDataContext.DisableSystemMode();
                        }
                        // The completion alert is shown even when no features were parsed from the
                        // files.
                        RadWindow.Alert(Resources.Shell_UninstallFeaturesCompleted);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        #endregion
    }
}
