/*
 * Runs the tray-resident tracker process: OnStartup builds the composition container, loads
 * settings, opens the data contexts, hosts a named-pipe service on this same App instance, then
 * starts the signal trackers, the tray icon, the sync and cleansing orchestration and the sync
 * period checker, in that order. The order matters because later steps resolve
 * SignalTrackerManager from CompositionCatalog.Current, and the SyncFinished handler touches the
 * tray icon. Sync outcomes flow back through SyncManagerSyncFinished, which updates the icon,
 * rate-limits error dialogs, restarts trackers stopped by the period checker and ends a blocked
 * session shutdown. OnExit tears these parts down roughly in reverse, with the logger shut down
 * last so every earlier step can still log.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Lifetime;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Data.RoutingService;
using DaldaVia.Programmability;
using DaldaVia.SignalCleansing;
using DaldaVia.SignalStorage;
using DaldaVia.UI;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Interfaces;
using DaldaVia.UI.Common.Notifications;
using DaldaVia.UI.Common.Sync;
using DaldaVia.UI.Common.Upgrade;
using DaldaVia.UI.Modules.Timesheet.Events;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Dialogs.Upgrade;
using DaldaVia.Windows.Controls.Events;
using DaldaVia.Windows.Controls.Events.DefaultHandler;
using DaldaVia.Windows.Controls.Sync;
using DaldaVia.Windows.Controls.Themes;
using DaldaVia.Windows.Controls.Theming.DaldaViaStandard;
using MessageBox = System.Windows.MessageBox;
using Timer = System.Threading.Timer;

namespace DaldaVia.SignalTracker.UI
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	public partial class App : System.Windows.Application, IDisposable, ISignalTrackerProcess
	{
		private readonly object lockObject = new object();

		/// <summary>
		/// Minimum gap between two sync error dialogs, and also how long ago the last successful
		/// sync must be before the repeated-failure dialog is shown.
		/// </summary>
		private static readonly TimeSpan MinSyncErrorDialogInterval = TimeSpan.FromDays(1);
		/// <summary>
		/// The repeated-failure dialog needs a count strictly above this, so it can first appear on
		/// the 11th consecutive failed sync.
		/// </summary>
		private static readonly int MaxSyncFailures = 10;

		/// <summary>
		/// Set by a failed sync and cleared by a successful one; with the paused state it selects
		/// one of the four tray icons in UpdateIcon.
		/// </summary>
		private bool hasSyncError;

		/// <summary>
		/// Indicates whether the object has been disposed.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// The tray icon and its four images are created in InitializeNotifyIcon; the fields are
		/// null until then.
		/// </summary>
		private NotifyIcon notifyIcon;
		private MenuItem menuPause;
		private Icon standardIcon;
		private Icon standardIconSyncError;
		private Icon pausedIcon;
		private Icon pausedIconSyncError;

		private SyncManager syncManager;
		private CleansingManager cleansingManager;
		private ModalWindow syncWindow;
		private Window mainWindow;
		private ServiceHost serviceHost;
		private SyncCleansingOrchestrator syncCleansingOrchestrator;
		private SyncPeriodChecker syncPeriodChecker;

		/// <summary>
		/// Set when the period checker has stopped every tracker because a sync is overdue; the
		/// next SyncFinished restarts them and clears it.
		/// </summary>
		private bool signalTrackerShutdownForced;

		private ProcessInformationService processInformationService;
		/// <summary>
		/// Set first in OnExit so that ShowSyncDialog stops creating or showing the sync window
		/// once shutdown has begun.
		/// </summary>
		private bool exiting;

		/// <summary>
		/// true while a system shutdown is blocked until the running synchronization has finished
		/// </summary>
		private bool IsShutdownBlocking
		{
			get; set;
		}

		/// <summary>
		/// Remembers shutdown blocking window to pass to ShutdownBlockReasonDestroy if set.
		/// </summary>
		private IntPtr ShutdownBlockingHwnd
		{
			get; set;
		}


		/// <summary>
		/// Consecutive failed syncs: reset to zero by a successful sync, raised by each failed one,
		/// and left unchanged by any other result.
		/// </summary>
		private int FailedSyncAttemptCount
		{
			get; set;
		}

		/// <summary>
		/// Starts at DateTime.MinValue, so the first qualifying sync error can show a dialog at
		/// once; afterwards it holds the UTC time of the last one shown.
		/// </summary>
		private DateTime LastSyncErrorDialogDate
		{
			get; set;
		}

		/// <summary>
		/// Gets the <see cref="App"/> instance.
		/// </summary>
		public static new App Current => (App)System.Windows.Application.Current;

		/// <summary>
		/// Used after showing a window so the process's main window is brought to the foreground in
		/// front of other applications.
		/// </summary>
		[ System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr windowHandle);

		/// <summary>
		/// Stops the signal tracker service and frees resources.
		/// </summary>
		public void Dispose()
		{
			// Finalization is suppressed because the disposing path has already released the
			// managed resources.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private SquirrelUpdate Update { get; set; }

		public void CreateMainWindow()
		{
			// Created once and never shown to the user: Show followed by Hide creates the native
			// window, and as the first WPF window it becomes Application.MainWindow, which later
			// dialogs use as their owner and activation target.
			if (mainWindow == null)
			{
				mainWindow = new Window
				{
					ShowInTaskbar = false,
					ShowActivated = false,
					WindowState = WindowState.Minimized,
					Opacity = 0
				};
				mainWindow.Show();
				mainWindow.Hide();
			}
		}

        public void ShowSyncDialog()
        {
			// Dispatcher.Invoke runs the body on the UI thread and blocks the caller until it
			// finishes, so the method can be called from any thread.
			this.Dispatcher.Invoke(() =>
			{
				if (!exiting)
				{
					if (syncWindow == null)
					{
						// The window is built only once and reused; its StartSync command is
						// always executable and asks the orchestrator to start a sync.
						syncWindow = new ModalWindow { Title = DaldaVia.SignalTracker.UI.Properties.Resources.Synchronization_Title, Content = CompositionCatalog.Current.GetExportedValue<SyncProgressDialog>(), CommandBindings = { new CommandBinding(DaldaViaCommands.StartSync, (o, e) => syncCleansingOrchestrator.InitializeSync(), (o, e) => { e.CanExecute = true; }) } };

						(syncWindow.Content as SyncProgressDialog).DataContext = syncManager;

						syncWindow.Width = 500d;
						syncWindow.Height = 500d;

						// A close request is turned into a hide, so the same window and its data
						// context survive and are shown again on the next call.
						var parent = syncWindow.ParentOfType<Window>();

						if (parent != null)
						{
							parent.Closing += (o, e) =>
							{
								e.Cancel = true;
								((Window)o).Hide();
							};
						}
						else
						{
							syncWindow.PreviewClosed += (o, e) =>
							{
								e.Cancel = true;
								((ModalWindow) o).ParentOfType<Window>()?.Hide();
							};
						}
						// Activating the hidden main window first helps the sync window come up in
						// front of other windows.
						if (System.Windows.Application.Current.MainWindow != null)
						{
							System.Windows.Application.Current.MainWindow.Activate();
						}
						syncWindow.WindowState = WindowState.Normal;
						syncWindow.Visibility = Visibility.Visible;
						syncWindow.Show();
						// The first call builds the window; later calls take the else branch,
						// which only makes the existing window visible and brings it forward.
						App.SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle);
					}
					else
					{
						if (System.Windows.Application.Current.MainWindow != null)
						{
							System.Windows.Application.Current.MainWindow.Activate();
						}
						// pre focussing so it comes up higher than the window generating base       
						if (syncWindow.Visibility != Visibility.Visible)
						{
							syncWindow.Visibility = Visibility.Visible;
						}
						syncWindow.WindowState = WindowState.Normal;
						syncWindow.BringIntoView(); // Required for case of window is behind another one when called
						syncWindow.Show();
						// The host window may have been hidden by the close handlers above, so it
						// is shown again as well.
						var parent = syncWindow.ParentOfType<Window>();
						parent?.Show(); // Required for case of window is behind another one when called
						App.SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle);
					}
				}
			});
		}

		public void ExecuteSync()
		{
			syncManager.SyncAsync();
		}

		public void DeferSync(TimeSpan? timeSpan)
		{
			syncCleansingOrchestrator.DeferSync(timeSpan);
		}

		/// <summary>
		/// Exits the application with user notification (depending on selected options).
		/// </summary>
		internal void ExitApplication(bool userConfirmation)
		{
			// confirmed stays false unless the user chose a positive answer in the confirmation
			// dialog; without confirmation requested it is simply true.
			bool confirmed = false;
			if (userConfirmation)
			{
				RadWindow.Confirm(
					new DialogParameters
					{
						Header = DaldaVia.SignalTracker.UI.Properties.Resources.App_ExitSignalTrackerTitle,
						Content = DaldaVia.SignalTracker.UI.Properties.Resources.App_ExitSignalTrackerDescription,
						Closed = (o, e) => confirmed = (e.DialogResult.HasValue && e.DialogResult.Value)
					});
			}
			else
			{
				confirmed = true;
			}
			if (confirmed)
			{
				// While a sync is running the user is shown the sync progress and asked again;
				// answering No keeps the application running.
				if (syncCleansingOrchestrator.SyncInProgress)
				{
					this.ShowSyncDialog();

					if (MessageBox.Show(DaldaVia.SignalTracker.UI.Properties.Resources.App_ExitSignalTrackerDuringSyncDescription, DaldaVia.SignalTracker.UI.Properties.Resources.App_ExitSignalTrackerDuringSyncTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
					{
						this.ShutdownClean();
					}
				}
				else
				{
					this.ShutdownClean();
				}
			}
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			// The MEF container of this program: its own assembly and the suite's assemblies beside it (trackers,
			// signal providers, settings, views), set before anything asks CompositionCatalog.Current for exports.
			CompositionCatalog.Current = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(App).Assembly), new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "DaldaVia.*.dll")), true);

			ApplicationHelper.SetAppUserModelId("com.squirrel.DaldaVia.DaldaVia.UI");

			TLS.SetupClientProtocols();
			// The culture in effect before the settings override it below is recorded here.
			CultureInfoHelper.OriginalDefaultCulture = CultureInfo.CurrentCulture;

			ApplicationHelper.EnableStartupOptimizations();

			DaldaViaApplicationSuiteInitializer.SetGlobalApplicationResources();

			// Set error report function for SignalTracker
			ErrorDialog.SendErrorReportFunction = ErrorReportHandler.SendErrorReport;
			// Error reporting hooks are set early so that failures during the rest of startup can
			// already be reported.
			ApplicationHelper.SendLogEmail = ErrorReportHandler.SendLogMail;

			CommandLineOptions cmd;
			// cmd stays null when the arguments do not parse; that case ends the process further
			// down with exit code 1.
			CommandLineOptions.Parse<CommandLineOptions>(e.Args, out cmd);

			// Initialize logger
			Logger.Initialize(IdentifierHelper.CreateLogFileName("SignalTracker"), LogLevel.Informational);

			if ((cmd != null) && (cmd.ForceUpdate))
			{
				SquirrelUpdate.UpdateNow();
				this.ShutdownClean();
			}

			if (SquirrelUpdate.IsInstalled())
			{
				// Only installed copies get update handling: the first callback announces a newer
				// version in a balloon, the second returns an already completed true when the UI
				// application is not running, otherwise it shows a balloon about the installed
				// version.
				Update = SquirrelUpdate.Setup((v, s) =>
				{
					var message = DaldaVia.SignalTracker.UI.Properties.Resources.App_NewerVersionAvailableDescription;
					return Balloon.Create(3000, DaldaVia.SignalTracker.UI.Properties.Resources.App_NewerVersionAvailableTitle, message, ToolTipIcon.None);
				},
				() =>
				{
					return !ProcessHelper.IsApplicationAvailable("UI") ? Task.FromResult(true) : Balloon.Create(3000, DaldaVia.SignalTracker.UI.Properties.Resources.App_NewerVersionInstalledTitle, DaldaVia.SignalTracker.UI.Properties.Resources.App_NewerVersionInstalledDescription, ToolTipIcon.None);
				});
			}
			if (!SyncFx.EnsureInstalled())
			{
				Logger.Write(LogLevel.Error, "Sync framework not available.");
				this.ShutdownClean(-1);
			}

			Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Windows8Theme();

			// Sync state starts clean: no forced tracker stop, no failures, and no error dialog
			// shown yet.
			signalTrackerShutdownForced = false;
			FailedSyncAttemptCount = 0;
			LastSyncErrorDialogDate = DateTime.MinValue;

			base.OnStartup(e);

			Resources.MergedDictionaries.Add(new ResourceDictionary {Source = new Uri("/DaldaVia.Windows.Controls;component/themes/Default/Theme.xaml", UriKind.Relative)});

			// Used by the shared application code when the service asks for new credentials;
			// confirmed credentials are written into the settings, and a null result means the
			// dialog was cancelled.
			DaldaViaApplication.Current.ChangePasswordFunction = r =>
			{
				Credentials credentials = UpdateCredentialsView.ShowChangePasswordDialog(r, Dispatcher);
				if (credentials != null)
				{
					DaldaViaApplication.Current.ApplicationSettings.ServiceUser = credentials.Username;
					DaldaViaApplication.Current.ApplicationSettings.ServicePassword = credentials.Password;
				}
				return credentials;
			};

			CreateMainWindow();

			// Each exported resource holder is added to the application resources under its type's
			// namespace followed by ".Resources".
			CompositionCatalog.Current.GetExportedValues<IResourceHolder>().ToList().ForEach(r =>
				Resources.Add(r.GetType().Namespace + ".Resources", r.Strings));

			// Checked only after the main window and resources exist; an unparsable command line
			// ends the process with exit code 1.
			if (cmd == null)
			{
				ApplicationExtensions.ShutdownClean(System.Windows.Application.Current, 1);
				return;
			}

			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			// A null result means another instance is already registered, so this one alerts the
			// user and exits with -1.
			processInformationService = ProcessInformationService.CreateAndStart("SignalTracker", cmd.WaitForPID, true);

			if (processInformationService == null)
			{
				RadWindow.Alert(DaldaVia.SignalTracker.UI.Properties.Resources.App_ApplicationAlreadyRunning);
				Logger.Write(LogLevel.Informational, "Startup terminating early because another instance is already running."); // This can only be logged this late, as we afterwards don't know the correct name of the log file.
				ApplicationExtensions.ShutdownClean(System.Windows.Application.Current, -1);
				return;
			}

			// The finally block runs even when settings could not be loaded and shutdown was
			// already requested, so maintenance operations from the command line are still checked
			// in that case; when one is handled the process exits with code 1.
			bool maintenanceHandled = false;
			try
			{
				// Decrypt local settings
				try
				{
					// Settings must load before the culture, themes and log level below, which all
					// read them.
					DaldaViaApplication.Current.InitializeSettings();
				}
				catch (Exception ex)
				{
					ErrorDialog.ShowErrorMessage(DaldaVia.UI.Common.Properties.Resources.ConfigurationCouldNotBeLoadedTitle, ex.ToString());
					ApplicationExtensions.ShutdownClean(System.Windows.Application.Current, -1);
					return;
				}

				// Set culture
				Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture);
				Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture);

				// Set standard theme as fallback
				System.Windows.Application.Current.Resources.MergedDictionaries.Add(new DaldaViaStandardTheme());
				// Exported themes are merged after the standard one, and WPF searches later merged
				// dictionaries first, so their resources take precedence and the standard theme
				// only fills gaps.
				CompositionCatalog.Current.GetExportedValues<DaldaViaTheme>().ToList().ForEach(t => System.Windows.Application.Current.Resources.MergedDictionaries.Add(t));

				// Get standard log level from settings
				Logger.LogLevel = DaldaViaApplication.Current.ApplicationSettings.MinimumLogLevel;
			}
			finally
			{
				if (ApplicationHelper.HandleMaintenanceOperations(cmd))
				{
					ApplicationExtensions.ShutdownClean(System.Windows.Application.Current, 1);
					maintenanceHandled = true;
				}
			}

			if (maintenanceHandled)
			{
				return;
			}

			UpgradeHelper.Observer = new AsyncUpgradeDialog();

			Logger.Write(LogLevel.Informational, "OnStartup");

			// Without a client database file name there is nothing to track into, so the user is
			// told configuration is required and the process ends.
			if (string.IsNullOrEmpty(DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename))
			{
				RadWindow.Alert(new DialogParameters { Header = DaldaVia.SignalTracker.UI.Properties.Resources.App_ApplicationConfigurationRequired_Title, Content = DaldaVia.SignalTracker.UI.Properties.Resources.App_ApplicationConfigurationRequired });
				ApplicationExtensions.ShutdownClean(System.Windows.Application.Current);
				return;
			}

			try
			{
				// A false result means the data context could not be set up; the process exits
				// with -1 without a further message from this method.
				if (!DaldaViaApplication.Current.InitializeDataContext(true,
					new[] { ConnectionType.SignalTracker, ConnectionType.ApplicationServer },
					new[] { ConnectionType.SignalTracker }, false))
				{
					ApplicationExtensions.ShutdownClean(System.Windows.Application.Current, -1);
					return;
				}

				DaldaViaApplication.Current.InitializeBlobEncryption(); // Is done in initialize datacontext, but when is was already initialized before, but not 
			}
			catch (Exception ex)
			{
				Logger.Write(LogLevel.Error, ex);
				// We don't know the error, so show generic error message with exception details
				ErrorDialog.ShowErrorMessage(ex.Message, ex.ToString());
				ApplicationExtensions.ShutdownClean(System.Windows.Application.Current, -1);
				return;
			}

			// Important for correct reconnecting
			DaldaViaApplication.Current.StartMessageService();

			RegisterSystemEvents();

			// Handled on the UI thread: the credential view is shown as a modal window, the
			// settings object is replaced so it is reloaded, and only a dialog result of true
			// notifies the service and starts a new sync. Any exception is logged as a warning and
			// shown instead of ending the process.
			EventAggregator.Instance.GetEvent<ResetPasswordEvent>().Subscribe(o => Dispatcher.Invoke(() =>
			{
				try
				{
					var view = CompositionCatalog.Current.GetExportedValue<UpdateCredentialsView>();

					var window = new Window
					{
						ShowInTaskbar = true,
						Owner = System.Windows.Application.Current.MainWindow,
						Width = 500,
						Height = 300,
						Content = view,
						WindowStartupLocation = WindowStartupLocation.CenterScreen
					};

					DaldaViaApplication.Current.ExecuteService(s => s.OnApplicationConfigurationRequired());

					// Set a new instance for settings to force reload
					DaldaViaApplication.Current.ApplicationSettings = new DaldaViaApplicationSettings();

					if (System.Windows.Application.Current.MainWindow != null)
					{
						System.Windows.Application.Current.MainWindow.Activate();
					}
					var result = window.ShowDialog();
					App.SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle);
					// ShowDialog returns a nullable bool; the pattern match treats both false and
					// null as cancelled.
					if (result is true)
					{
						DaldaViaApplication.Current.ExecuteService(s => s.OnApplicationConfigurationChanged());
						syncCleansingOrchestrator.InitializeSync();
					}

				}
				catch (Exception exc)
				{
					Logger.Write(LogLevel.Warning, exc);
					ErrorDialog.ShowErrorMessage(exc);
				}


			}));
			EventAggregator.Instance.GetEvent<OpenApplicationPartEvent>().Subscribe(DefaultOpenApplicationPartHandler.OpenApplicationPart);
			EventAggregator.Instance.GetEvent<ExecuteActionEvent>().Subscribe(DefaultExecuteActionHandler.Handler);
			EventAggregator.Instance.GetEvent<ShowFormEvent>().Subscribe(DefaultShowFormHandler.Current.Handler);

			// Start service
			StartService();

			// Always clone data context before using for long-running background task
			DataContextConnection connection = DataContextConnections.Current.Single(dcc => dcc.ConnectionType == ConnectionType.SignalTracker).Clone();
			// The clone is a separate connection for the long-running tracker work, so it does not
			// share the default connection used by the rest of the application.
			connection.InitializeOrThrow(false, false); // SignalTracker connection doesn't need any blob storage

			// The manager gets both the default full data context and the cloned one, plus the
			// device id and the error display function.
			var signalTrackerManager = new SignalTrackerManager(
				true,
				true,
				DataContextConnections.Default.FullDataContext,
				connection.FullDataContext,
				DaldaViaApplication.Current.ApplicationSettings.DeviceId,
				ErrorDialog.ShowErrorMessage);

            // Register signal tracker in IoC container
            CompositionCatalog.Current.ComposeExportedValue(signalTrackerManager);

            // The manager was registered in the container just above, which InitializeNotifyIcon,
            // the sync orchestrator, the pause menu and UpdateIcon all rely on when they resolve
            // SignalTrackerManager.
            signalTrackerManager.StartService();

			// The tray icon must exist before sync starts, because the SyncFinished handler calls
			// UpdateIcon, which writes to it.
			InitializeNotifyIcon();

			// Prevent invocation of StartSignalTrackers when a xml-task is added here while AppAddin is just connected. 
			signalTrackerManager.StartAllSignalTrackers(true);

            // Needs the SignalTrackerManager registered above; without it only the SyncManager is
            // created.
            this.InitializeSyncCleansingOrchestrator();

			this.InitializeSyncPeriodChecker();

			Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Windows8Theme();

			SignalTrackerUIClient.OnStartup();

			// Registering a channel whose name is already registered raises an error, hence the
			// check.
			var channel = new IpcClientChannel();
			if (!ChannelServices.RegisteredChannels.Any(c => c.ChannelName == channel.ChannelName))
			{
				ChannelServices.RegisterChannel(channel, false);
			}

			// After this registration, constructing DaldaViaUIIPCMethods yields a proxy to the UI
			// process's IPC endpoint; MenuStartDaldaViaClick depends on it.
			RemotingConfiguration.RegisterWellKnownClientType(typeof(DaldaViaUIIPCMethods), string.Format("ipc://{0}/DaldaViaUIIPCMethods", IdentifierHelper.CreateIPCPortName("DaldaVia_UI_IPC")));
		}

		/// <summary>
		/// The SyncManager is always created and subscribed to; the cleansing manager and
		/// orchestrator are created and started only when a SignalTrackerManager is registered, and
		/// both use its data context.
		/// </summary>
		private void InitializeSyncCleansingOrchestrator()
		{
			var signalTrackerManager = CompositionCatalog.Current.GetExportedValue<SignalTrackerManager>();
			this.syncManager = new SyncManager();
			this.syncManager.SyncFinished += this.SyncManagerSyncFinished;


			if (signalTrackerManager != null)
			{
				this.cleansingManager = new CleansingManager(signalTrackerManager.DataContext);
				this.syncCleansingOrchestrator = new SyncCleansingOrchestrator(this.cleansingManager, this.syncManager, signalTrackerManager.DataContext);
				this.syncCleansingOrchestrator.StartService();
			}
		}

		/// <summary>
		/// Runs after every sync: first restores state changed while waiting for the sync, then
		/// records the result, refreshes the tray icon, and finally decides whether an error dialog
		/// is due.
		/// </summary>
		private void SyncManagerSyncFinished(object sender, SyncFinishedEventArgs e)
		{
			// Trackers stopped by the overdue-sync reminder are started again now that a sync has
			// run, whatever its result.
			if (this.signalTrackerShutdownForced)
			{
				CompositionCatalog.Current.GetExportedValueOrDefault<SignalTrackerManager>().StartAllSignalTrackers(false);
				this.signalTrackerShutdownForced = false;
			}

			// A session end was cancelled while this sync ran; the block reason is removed and the
			// application exits without asking on the UI thread.
			if (this.IsShutdownBlocking)
			{
				System.Windows.Application.Current.Dispatcher.Invoke(() =>
				{
					ApplicationHelper.ShutdownBlockReasonDestroy(this.ShutdownBlockingHwnd);
					this.ExitApplication(false);
				});
			}

			// Only Success and Fail change the error flag and counter; other results such as a
			// locked tenant leave both unchanged.
			if (e.Result == SyncResult.Success)
			{
				this.hasSyncError = false;
				this.FailedSyncAttemptCount = 0;
			}
			else if (e.Result == SyncResult.Fail)
			{
				this.hasSyncError = true;
				this.FailedSyncAttemptCount++;
			}

			this.UpdateIcon();
	
			// At most one dialog per day. Example: after 11 consecutive Fail results, with the
			// last successful sync 30 hours ago and no dialog in the last day, the
			// repeated-failure dialog is shown and stamped; a 12th failure an hour later shows
			// nothing.
			if (e.Result != SyncResult.Success)
			{
				if ((DateTime.UtcNow - this.LastSyncErrorDialogDate) > MinSyncErrorDialogInterval)
				{
					// This check comes first, so once more than ten failures have accumulated, a
					// later DeprecatedSyncClient, TenantLocked or UserLocked result shows the
					// repeated-failure dialog instead of its own message.
					if (this.FailedSyncAttemptCount > MaxSyncFailures && (DateTime.Now - this.syncManager.LastSuccessfulSync) > MinSyncErrorDialogInterval)
					{
						this.LastSyncErrorDialogDate = DateTime.UtcNow;
						Logger.Write(LogLevel.Error, "RepeatedSyncFailure");
						var details = String.Format(DaldaVia.UI.Common.Properties.Resources.StatusMessage_RepeatedSyncFailure_Details, this.FailedSyncAttemptCount, this.syncManager.LastSuccessfulSync, GlobalApplicationResources.ApplicationSupportEmail);
						ErrorDialog.ShowErrorMessage(DaldaVia.UI.Common.Properties.Resources.StatusMessage_RepeatedSyncFailure, details);
					}
					else if (e.Result == SyncResult.DeprecatedSyncClient)
					{
						// Each specific dialog stamps the time too, so it also suppresses any
						// other sync error dialog for the next day.
						this.LastSyncErrorDialogDate = DateTime.UtcNow;
						Logger.Write(LogLevel.Error, "DeprecatedSyncClient");
						ErrorDialog.ShowErrorMessage(DaldaVia.UI.Common.Properties.Resources.StatusMessage_DeprecatedSyncClient, DaldaVia.UI.Common.Properties.Resources.StatusMessage_DeprecatedSyncClient_Details);
					}
					else if (e.Result == SyncResult.TenantLocked)
					{
						this.LastSyncErrorDialogDate = DateTime.UtcNow;
						Logger.Write(LogLevel.Error, "TenantLocked");
						ErrorDialog.ShowErrorMessage(DaldaVia.UI.Common.Properties.Resources.StatusMessage_ServiceCommunicationError_TenantLocked, DaldaVia.UI.Common.Properties.Resources.StatusMessage_ServiceCommunicationError_TenantLocked_Details);
					}
					else if (e.Result == SyncResult.UserLocked)
					{
						this.LastSyncErrorDialogDate = DateTime.UtcNow;
						Logger.Write(LogLevel.Error, "UserLocked");
						ErrorDialog.ShowErrorMessage(DaldaVia.UI.Common.Properties.Resources.StatusMessage_ServiceCommunicationError_UserLocked, DaldaVia.UI.Common.Properties.Resources.StatusMessage_ServiceCommunicationError_UserLocked_Details);
					}
				}
			}
		}

		/// <summary>
		/// Shutdown order: running sync work is cancelled and awaited before the service host
		/// closes and the SyncManager is disposed, trackers are stopped after the tray icon is
		/// removed, and the logger is shut down last.
		/// </summary>
		protected override void OnExit(ExitEventArgs e)
		{
			this.exiting = true;

			// CancelAndWait blocks until current work stops, so the SyncManager disposed below is
			// no longer in use.
			if (this.syncCleansingOrchestrator != null)
			{
				this.syncCleansingOrchestrator.CancelAndWait();
				this.syncCleansingOrchestrator.StopService();
			}

			if (this.serviceHost != null)
			{
				this.StopService();
			}

			// Nulling the field stops later code from reaching the disposed manager.
			if (syncManager != null)
			{
				syncManager.Dispose();
				syncManager = null;
			}

			DeregisterSystemEvents();

			Logger.Write(LogLevel.Informational, "OnExit");

			CloseNotifyIcon();

			var signalTrackerManager = CompositionCatalog.Current.GetExportedValueOrDefault<SignalTrackerManager>();

			if(signalTrackerManager != null)
			{
				signalTrackerManager.StopService();
				signalTrackerManager.Dispose();
			}
			SignalTrackerUIClient.OnShutdown();

			DaldaViaApplication.Current.Dispose();

			if (processInformationService != null)
			{
				processInformationService.Stop();
			}

			if (Update != null)
			{
				Update.Shutdown();
				Update.Dispose();
			}

			// Kept last so every earlier teardown step can still write to the log.
			Logger.Shutdown();

			base.OnExit(e);
		}

		/// <summary>
		/// System event handlers are removed first so no further power or session events arrive
		/// while the error is handled.
		/// </summary>
		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			DeregisterSystemEvents();

			var error = e.ExceptionObject as Exception;

			if (error != null)
			{
				Logger.Write(LogLevel.Error, error);

				// The dialog is shown on the UI thread; if showing it fails, that second exception
				// is logged and shown in a plain message box.
				Dispatcher.Invoke(new Action(() =>
				{
					try
					{
						ErrorDialog.ShowErrorMessage(error, true, true);
					}
					catch (Exception ex)
					{
						Logger.Write(LogLevel.Error, ex);
						// panic mode - was not able to show error message, so show it directly
						MessageBox.Show(ex.ToString(), "Error");
					}
				}));
			}
			else
			{
				Logger.Write(LogLevel.Error, "An unhandled exception occurred.");
			}
		}

		#region Methods for notify icon

		/// <summary>
		/// Loads four icons from embedded resources, one for each combination of paused state and
		/// sync error, then builds the context menu and sets the initial icon.
		/// </summary>
		private void InitializeNotifyIcon()
		{
			this.notifyIcon = new NotifyIcon();
			this.notifyIcon.Text = IdentifierHelper.ApplicationTitleWithConfiguration;

			var assembly = Assembly.GetExecutingAssembly();
			using (Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Images.daldavia3dnotification.ico"))
			{
				this.standardIcon = new Icon(stream);
			}

			using (Stream mouseLeaveStream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Images.tray_icon_4_paused.ico"))
			{
				this.pausedIcon = new Icon(mouseLeaveStream);
			}

			using (Stream mouseLeaveStream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Images.daldavia3dnotification_error.ico"))
			{
				this.standardIconSyncError = new Icon(mouseLeaveStream);
			}

			using (Stream mouseLeaveStream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Images.tray_icon_4_paused_error.ico"))
			{
				this.pausedIconSyncError = new Icon(mouseLeaveStream);
			}

			// Double-clicking the tray icon behaves like the menu entry that opens or brings
			// forward the UI application.
			this.notifyIcon.Visible = true;
			notifyIcon.DoubleClick += MenuStartDaldaViaClick;

			CreateContextMenu();
			UpdateIcon();

            DaldaViaApplication.Current.NotifyIcon = notifyIcon;
		}

		/// <summary>
		/// Builds the tray menu shared by the notify icon and TrayIcon.Current; a "-" item is a
		/// separator in Windows Forms menus.
		/// </summary>
		private void CreateContextMenu()
		{
			var contextMenu = new ContextMenu();

			this.menuPause = new MenuItem(DaldaVia.SignalTracker.UI.Properties.Resources.App_Pause);
			this.menuPause.Checked = false;
			this.menuPause.Click += new EventHandler(MenuPauseClick);

			var signalTrackerManager = CompositionCatalog.Current.GetExportedValue<SignalTrackerManager>();
			signalTrackerManager.PropertyChanged += SignalTrackerManagerPropertyChange;
			// The separator and pause item are added only when trackers exist while the menu is
			// built; the menu is not rebuilt later.
			if (signalTrackerManager.SignalTrackers.Any())
			{
				contextMenu.MenuItems.Add(new MenuItem("-"));
				contextMenu.MenuItems.Add(this.menuPause);
			}

			var menuStartDaldaVia = new MenuItem(DaldaVia.SignalTracker.UI.Properties.Resources.App_StartUI);
			menuStartDaldaVia.Click += new EventHandler(MenuStartDaldaViaClick);
			contextMenu.MenuItems.Add(menuStartDaldaVia);

			contextMenu.MenuItems.Add(new MenuItem("-"));

			var menuSync = new MenuItem(DaldaVia.SignalTracker.UI.Properties.Resources.App_Synchronize);
			menuSync.Click += new EventHandler(this.MenuSync_Click);
			contextMenu.MenuItems.Add(menuSync);

			var menuClose = new MenuItem(DaldaVia.SignalTracker.UI.Properties.Resources.App_Shutdown);
			menuClose.Click += new EventHandler(MenuClose_Click);
			contextMenu.MenuItems.Add(menuClose);

			TrayIcon.Current.ContextMenu = contextMenu;
			this.notifyIcon.ContextMenu = contextMenu;
		}

		private void MenuSync_Click(object sender, EventArgs e)
		{
			this.ShowSyncDialog();
		}

		/// <summary>
		/// Only changes to Paused affect the icon; all other property changes are ignored.
		/// </summary>
		private void SignalTrackerManagerPropertyChange(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Paused")
			{
				this.UpdateIcon();
			}
		}

		/// <summary>
		/// If the UI application runs it is asked over IPC to come to the front; a remoting failure
		/// is only logged, and otherwise the UI is started.
		/// </summary>
		private void MenuStartDaldaViaClick(object sender, EventArgs e)
		{
			if (ProcessHelper.IsApplicationAvailable("UI"))
			{
				try
				{
					var remoteObject = new DaldaViaUIIPCMethods();
					remoteObject.BringToFront();
				}
				catch (RemotingException exc)
				{
					Logger.Write(LogLevel.Informational,
								  "UI application is supposed to be available, but remoting BringToFrontFailed\n{0}", exc);
				}
			}
			else
			{
				ProcessHelper.StartUI();
			}
		}

		/// <summary>
		/// While the pause state is switched the item shows an in-progress text and is disabled,
		/// then it shows the action available for the new state: Continue when paused, Pause when
		/// running.
		/// </summary>
		private void MenuPauseClick(object sender, System.EventArgs e)
		{
			var signalTrackerManager = CompositionCatalog.Current.GetExportedValue<SignalTrackerManager>();

			if (!signalTrackerManager.Paused)
			{
				menuPause.Text = DaldaVia.SignalTracker.UI.Properties.Resources.App_PausingInProgress;
			}
			else
			{
				menuPause.Text = DaldaVia.SignalTracker.UI.Properties.Resources.App_ContinueInProgress;
			}
			menuPause.Enabled = false;

			signalTrackerManager.Paused = !signalTrackerManager.Paused;

			this.menuPause.Enabled = true;

			if (signalTrackerManager.Paused)
			{
				menuPause.Text = DaldaVia.SignalTracker.UI.Properties.Resources.App_Continue;
			}
			else
			{
				menuPause.Text = DaldaVia.SignalTracker.UI.Properties.Resources.App_Pause;
			}
			// Tells the UI client that the pause state has been toggled.
			SignalTrackerUIClient.OnPause();
		}

		private void CloseNotifyIcon()
		{
			if (notifyIcon != null)
			{
				this.notifyIcon.Visible = false;
				this.notifyIcon.Dispose();
				this.notifyIcon = null;
			}
		}

		private void MenuClose_Click(object sender, EventArgs e)
		{
			this.ExitApplication(true);
		}

		/// <summary>
		/// Stops service and releases memory.
		/// </summary>
		/// <param name="disposing">False to only free unmanaged memory (called from object finalizer), true to free additional resources.</param>
		private void Dispose(bool disposing)
		{
			// The disposed flag makes repeated calls do nothing.
			if (!disposed)
			{
				if (disposing)
				{
					CompositionCatalog.Current.GetExportedValue<SignalTrackerManager>().StopService();

					notifyIcon.Dispose();

					CompositionCatalog.Current.Dispose();
				}

				disposed = true;
			}
		}

		/// <summary>
		/// Subscribes to Windows power, session and time events; DeregisterSystemEvents must remove
		/// the same handlers because these static events otherwise keep this App referenced.
		/// </summary>
		private void RegisterSystemEvents()
		{
			// Please do not sender the body of those function to a separate class
			// is impairs the ability to trace the flow of the program.

			// Power saving
			Microsoft.Win32.SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;

			// Logoff
			Microsoft.Win32.SystemEvents.SessionEnding += SystemEvents_SessionEnding;

			// Lock PC
			Microsoft.Win32.SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;

			// Change date / time manually
			Microsoft.Win32.SystemEvents.TimeChanged += SystemEvents_TimeChanged;
		}

		private void DeregisterSystemEvents()
		{
			// Please do not sender the body of those function to a separate class
			// is impairs the ability to trace the flow of the program.

			// Power saving
			Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;

			// Logoff
			Microsoft.Win32.SystemEvents.SessionEnding -= SystemEvents_SessionEnding;

			// Lock PC
			Microsoft.Win32.SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;

			// Change date / time manually
			Microsoft.Win32.SystemEvents.TimeChanged -= SystemEvents_TimeChanged;
		}

		private void SystemEvents_TimeChanged(object sender, EventArgs e)
		{
			Logger.Write(LogLevel.Informational, "System TimeChanged");
		}

		private void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
		{
			Logger.Write(LogLevel.Informational, "System SessionSwitch: {0}", e.Reason);
		}

		/// <summary>
		/// Logs the reason, may start a sync when the settings ask for one on shutdown, and cancels
		/// the session end while a sync is running.
		/// </summary>
		private void SystemEvents_SessionEnding(object sender, Microsoft.Win32.SessionEndingEventArgs e)
		{
			Logger.Write(LogLevel.Informational, "System SessionEnding: {0}", e.Reason);

			if (DaldaViaApplication.Current.ApplicationSettings.SyncOnShutdown)
			{
				if (!syncManager.SyncInProgress)
				{
					this.syncCleansingOrchestrator.InitializeSync();
				}
			}

			// Reached both for a sync just started above and for one already running.
			if (syncManager.SyncInProgress)
			{
				// Block application shutdown until sync has terminated. (shutdown Signal will be released via SyncCallback)

				this.ShowSyncDialog();

				// Windows ties a shutdown block reason to a window handle, so the handle of the
				// sync dialog's host window is recorded and later passed to
				// ShutdownBlockReasonDestroy in SyncManagerSyncFinished.
				Window parent = this.syncWindow.ParentOfType<Window>();
				ShutdownBlockingHwnd = new WindowInteropHelper(parent).Handle;
				IsShutdownBlocking = true;
				// Checked again because the sync may have ended while the dialog was being shown;
				// in that case the session end is not cancelled.
				if (syncManager.SyncInProgress)
				{
					ApplicationHelper.ShutdownBlockReasonCreate(ShutdownBlockingHwnd, DaldaVia.SignalTracker.UI.Properties.Resources.App_SyncInProgress);
					e.Cancel = true;
				}
			}
		}

		private void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
		{
			Logger.Write(LogLevel.Informational, "System PowerModeChanged: {0}", e.Mode);
		}

		/// <summary>
		/// Hosts this App instance as the ISignalTrackerProcess service over a named pipe; hosting
		/// an existing instance requires the single instance context mode declared on the class.
		/// </summary>
		private void StartService()
		{
			var localAddresses = new[] { new Uri(IdentifierHelper.CreatePipeName("SignalTracker.UI.ISignalTrackerProcess", false)) };

			this.serviceHost = new ServiceHost(this, localAddresses);
			this.serviceHost.AddServiceEndpoint(typeof(ISignalTrackerProcess), new NetNamedPipeBinding(), "Service");
			this.serviceHost.Open();
		}

		private void StopService()
		{
			// Close is used only in the Created or Opened states; in any other state, such as
			// Faulted, the host is aborted, because closing a faulted host fails.
			if (this.serviceHost.State == CommunicationState.Created || this.serviceHost.State == CommunicationState.Opened)
			{
				this.serviceHost.Close();
			}
			else
			{
				this.serviceHost.Abort();
			}
		}

		/// <summary>
		/// The checker receives the dispatcher and raises SyncReminder with whether the sync is
		/// overdue and the time of the last sync.
		/// </summary>
		private void InitializeSyncPeriodChecker()
		{
			this.syncPeriodChecker = new SyncPeriodChecker(this.Dispatcher);

			// Each Confirm sets its flag in the Closed callback; the flag is read after Confirm
			// returns and stays false unless the answer was positive.
			this.syncPeriodChecker.SyncReminder += (o, tooLong, lastSync, warningTill) =>
			{
				if (tooLong)
				{
					var message = string.Format(DaldaVia.SignalTracker.UI.Properties.Resources.App_SyncRequiredDescription, lastSync.Date);
					var confirmed = false;

					RadWindow.Confirm(
						new DialogParameters
						{
							Header = DaldaVia.SignalTracker.UI.Properties.Resources.App_SyncRequiredTitle,
							Content = message,
							Closed = (s, e) => confirmed = (e.DialogResult.HasValue && e.DialogResult.Value)
						});

					// When the sync is overdue all trackers are stopped whatever the user
					// answered; the flag makes the next finished sync start them again.
					CompositionCatalog.Current.GetExportedValueOrDefault<SignalTrackerManager>().StopAllSignalTrackers();
					this.signalTrackerShutdownForced = true;

					if (confirmed)
					{
						this.syncCleansingOrchestrator.InitializeSync();
						this.ShowSyncDialog();
					}
				}
				else
				{
					var message = string.Format(DaldaVia.SignalTracker.UI.Properties.Resources.App_SyncRequiredSoonDescription, lastSync.Date);
					var confirmed = false;

					RadWindow.Confirm(
						new DialogParameters
						{
							Header = DaldaVia.SignalTracker.UI.Properties.Resources.App_SyncRequiredSoonTitle,
							Content = message,
							Closed = (s, e) => confirmed = (e.DialogResult.HasValue && e.DialogResult.Value)
						});

					// For a sync that is only due soon, nothing is stopped; a positive answer
					// starts a sync and shows its progress.
					if (confirmed)
					{
						this.syncCleansingOrchestrator.InitializeSync();
						this.ShowSyncDialog();
					}
				}
			};

			this.syncPeriodChecker.Start();
		}

		/// <summary>
		/// Chooses one of four icons from the manager's paused state and the last sync error; it
		/// needs InitializeNotifyIcon to have run, because it writes to the notify icon.
		/// </summary>
		private void UpdateIcon()
		{
			if (CompositionCatalog.Current.GetExportedValue<SignalTrackerManager>().Paused)
			{
				if (this.hasSyncError)
				{
					this.notifyIcon.Icon = this.pausedIconSyncError;
				}
				else
				{
					this.notifyIcon.Icon = this.pausedIcon;
				}
			}
			else
			{
				if (this.hasSyncError)
				{
					this.notifyIcon.Icon = this.standardIconSyncError;
				}
				else
				{
					this.notifyIcon.Icon = this.standardIcon;
				}
			}
		}

		#endregion Methods for notify icon
	}
}
