/*
 * Drives the WPF application's lifetime around the shared DaldaViaApplication.Current. OnStartup
 * runs a fixed sequence: parse the command line, start logging, claim the single-instance slot,
 * load settings while themes merge, apply culture and log level, run maintenance operations, then
 * compose and show ShellView. A failing step shuts down through ShutdownClean and returns early.
 * OnExit saves settings and releases resources before stopping the logger.
 */
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Help;
using DaldaVia.UI.Common.Upgrade;
using DaldaVia.UI.Import.DefaultHandler;
using Logger = DaldaVia.Common.Logger;

namespace DaldaVia.UI.Shell
{
	public class ApplicationBase : Application
	{
		#region IPC

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr handle);

		[System.Runtime.InteropServices.DllImport("User32.dll")]
		private static extern Boolean ShowWindow(IntPtr handle, Int32 showCmd);

		[System.Runtime.InteropServices.DllImport("User32.dll")]
		private static extern bool IsIconic(IntPtr handle);

		#endregion

		/// <summary>
		/// Composed from the catalog in OnStartup and shown only while Application.Current is still
		/// set.
		/// </summary>
		private ShellView shell;

		/// <summary>
		/// Stays null when another instance owns the "UI" slot; OnExit stops it only when it was
		/// created.
		/// </summary>
		private ProcessInformationService processInformationService = null;

		private UICommandLineOptions commandLineOptions = null;
		private bool commandLineOptionsInitialized = false;

		/// <summary>
		/// Parses once and caches the result: a failed parse leaves the result null but still sets
		/// the flag, so every later call returns null without parsing again.
		/// </summary>
		protected UICommandLineOptions GetCommandLineOptions(string[] args)
		{
			if (!commandLineOptionsInitialized)
			{
				UICommandLineOptions options;
				if (CommandLineOptions.Parse<UICommandLineOptions>(args, out options))
				{
					commandLineOptions = options;
				}
				commandLineOptionsInitialized = true;
			}
			return commandLineOptions;
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			// register function to handle password changes
			DaldaViaApplication.Current.ChangePasswordFunction = (r) =>
			{
				// The dialog runs on this application's Dispatcher. Returned credentials are also
				// stored as the service user and password, while null is passed back unchanged and
				// leaves the settings alone.
				var credentials = DaldaVia.Windows.Controls.Sync.UpdateCredentialsView.ShowChangePasswordDialog(r, Dispatcher);
				if (credentials != null)
				{
					DaldaViaApplication.Current.ApplicationSettings.ServiceUser = credentials.Username;
					DaldaViaApplication.Current.ApplicationSettings.ServicePassword = credentials.Password;
				}

				return credentials;
			};
			// merge resources exported by composition
			CompositionCatalog.Current
				.GetExportedValues<IResourceHolder>()
				.ToList()
				.ForEach(r => Resources.Add(r.GetType().Namespace + ".Resources", r.Strings));
			// parse command line options
			var commandLine = GetCommandLineOptions(e.Args);
			// Null means the options could not be parsed; this exits with code 1 before the logger
			// is initialized, so the failure is not logged here.
			if (commandLine == null)
			{
				ApplicationExtensions.ShutdownClean(Application.Current, 1);
				return;
			}

			// Initializes only if not already done; the level starts at Critical and is replaced
			// by the configured minimum once settings are loaded.
			if (!Logger.IsInitialized)
			{
				Logger.Initialize(IdentifierHelper.CreateLogFileName("UI"), LogLevel.Critical);
			}

			// setup default debug settings for debug session
			Data.DataContextScriptHost.DefaultDebugSettings = new DaldaVia.Data.Scripting.DebugSettings()
			{
				BreakOnStartup = false,
				EnableDebugging = false,
				ModelScriptBasePath = IdentifierHelper.ModelScriptPath
			};

			// register event handler for unhandled exceptions
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			// check if our application is already running - manage single process mode
			processInformationService = ProcessInformationService.CreateAndStart("UI", commandLine.WaitForPID, true);

			// Null means another process already holds the "UI" slot, so this one activates that
			// process or reports the conflict, then exits.
			if (processInformationService == null)
			{
				// found other running process
				if (ProcessHelper.IsApplicationAvailable("UI"))
				{
					// bring other process to front
					try
					{
						var handle = ProcessHelper.GetApplicationProcess("UI").MainWindowHandle;
						// ShowWindow is called only for a minimized window, so a window that is
						// already visible keeps its current size and state.
						if (IsIconic(handle))
						{
							ShowWindow(handle, 9);
						}
						SetForegroundWindow(handle);
					}
					catch (RemotingException ex)
					{
						Logger.Write(LogLevel.Detail, "UI application is supposed to be available, but remoting BringToFrontFailed\n{0}", ex);
					}
				}
				else
				{
					// report error
					MessageBox.Show(String.Format(Shell.Properties.Resources.App_ApplicationAlreadyRunning, GlobalApplicationResources.ApplicationSuiteName));
					Logger.Write(LogLevel.Detail, "Startup terminating early because another instance is already running.");
				}
				ApplicationExtensions.ShutdownClean(Application.Current, -1);
				return;
			}

			// Settings load on a thread-pool task while the UI thread merges theme dictionaries;
			// the Wait below joins them before any setting is read.
			var tasks = Task.Factory.StartNew(() =>
			{
				DaldaViaApplication.Current.InitializeSettings();
			});
			
			// The standard theme goes in first, so the composed themes added after it win on
			// duplicate keys, since later merged dictionaries take precedence in WPF.
			Application.Current.Resources.MergedDictionaries.Add(new DaldaVia.Windows.Controls.Theming.DaldaViaStandard.DaldaViaStandardTheme());

			CompositionCatalog.Current.GetExportedValues<DaldaVia.Windows.Controls.Themes.DaldaViaTheme>()
				.ToList()
				.ForEach(t => { Application.Current.Resources.MergedDictionaries.Add(t); });

			try
			{
				tasks.Wait();
			}
			catch (AggregateException aggregateException)
			{
				Logger.Write(LogLevel.Error, aggregateException);
				// The task runs a single delegate, so its exception is the aggregate's inner
				// exception, which is shown before exiting with -1.
				DaldaVia.Windows.Controls.ErrorDialog.ShowErrorMessage(DaldaVia.UI.Common.Properties.Resources.ConfigurationCouldNotBeLoadedTitle, aggregateException.InnerException.ToString(), TextWrapping.NoWrap);
				ApplicationExtensions.ShutdownClean(Application.Current, -1);
				return;
			}

			// Needed because C# forbids returning from a finally block; the flag carries the
			// maintenance decision out of it.
			bool exitAfterCommandLineProcessing = false;
			try
			{
				// setup CurrentCulture and CurrentUICulture based on user settings
				Thread.CurrentThread.CurrentCulture = DaldaViaApplication.Current.ApplicationSettings.CurrentUICultureInfo;
				Thread.CurrentThread.CurrentUICulture = DaldaViaApplication.Current.ApplicationSettings.CurrentUICultureInfo;

				DaldaViaApplication.Current.ApplicationSettings.PropertyChanged += (sender, args) =>
				{
					if (args.PropertyName == "MinimumLogLevel")
					{
						Logger.LogLevel = DaldaViaApplication.Current.ApplicationSettings.MinimumLogLevel;
					}
				};
				// Applied once directly because the handler above only reacts to later changes.
				Logger.LogLevel = DaldaViaApplication.Current.ApplicationSettings.MinimumLogLevel;
			}
			finally
			{
				// Runs even if culture or log setup throws, though such an exception still
				// propagates afterwards. A true result ends the process with code 1 without
				// showing the shell.
				if (ApplicationHelper.HandleMaintenanceOperations(commandLine))
				{
					// end this process after this cycle without start the main application.
					ApplicationExtensions.ShutdownClean(Application.Current, 1);
					exitAfterCommandLineProcessing = true;
				}
			}

			if (exitAfterCommandLineProcessing)
			{
				return;
			}

			// register AsyncUpgradeDialog for upgrades
			UpgradeHelper.Observer = new DaldaVia.Windows.Controls.Dialogs.Upgrade.AsyncUpgradeDialog();

			Logger.Write(LogLevel.Detail, "OnStartup");
			try
			{
				ShellViewModel.ModuleToLoad = commandLine.ModuleToLoad;
				shell = CompositionCatalog.Current.GetExportedValue<ShellView>();
				if (commandLine.Silent)
				{
					shell.WindowState = WindowState.Minimized;
				}
			}
			catch (Exception ex)
			{
				Logger.Write(LogLevel.Error, ex);
				var compositionException = ex as System.ComponentModel.Composition.CompositionException;
				if (compositionException != null)
				{
					// Each root cause is logged together with its whole chain of inner exceptions.
					compositionException.RootCauses.ToList().ForEach(rootCause =>
					{
						while (rootCause != null)
						{
							Logger.Write(LogLevel.Error, rootCause);
							rootCause = rootCause.InnerException;
						}
					});
				}
				// On a failed composition no window is shown and the process is shut down.
				ApplicationExtensions.ShutdownClean(Application.Current, -1);
				return;
			}
			// If Application.Current is gone, the shell is not shown and the default handlers are
			// not registered.
			if (Application.Current != null)
			{
				shell.Show();

				HelpProvider.ShowHelp = true;
				RegisterDefaultHandler();
			}
		}

		/// <summary>
		/// Subscribes the stock handlers on the shared event aggregator; an override that does not
		/// call this base leaves those events without them.
		/// </summary>
		protected virtual void RegisterDefaultHandler()
		{
			// default in standard application behavior show empty input forms and default grid view list
			Common.Events.EventAggregator.Instance.GetEvent<Common.Events.ExecuteActionEvent>().Subscribe(DaldaVia.Windows.Controls.Events.DefaultHandler.DefaultExecuteActionHandler.Handler);
			Common.Events.EventAggregator.Instance.GetEvent<Common.Events.OpenListEvent>().Subscribe(DaldaVia.Windows.Controls.Events.DefaultHandler.DefaultOpenListHandler.Handler);
			Common.Events.EventAggregator.Instance.GetEvent<Common.Events.ShowFormEvent>().Subscribe(DaldaVia.Windows.Controls.Events.DefaultHandler.DefaultShowFormHandler.Current.Handler);
			Common.Events.EventAggregator.Instance.GetEvent<Common.Events.DeleteEntityObjectsEvent>().Subscribe(DaldaVia.Windows.Controls.Events.DefaultHandler.DefaultDeleteEntityObjectHandler.Current.Handler);

			Common.Events.EventAggregator.Instance.GetEvent<Common.Events.ImportEvent>().Subscribe(DefaultImportEventHandler.ImportRequest);
			Common.Events.EventAggregator.Instance.GetEvent<DaldaVia.UI.Import.Events.PerformImportEvent>().Subscribe(DefaultImportEventHandler.PerformImport);
			Common.Events.EventAggregator.Instance.GetEvent<Common.Events.TriggerSyncEvent>().Subscribe(DefaultHandler.DefaultTriggerSyncEventHandler.Handler);
			Common.Events.EventAggregator.Instance.GetEvent<DaldaVia.Windows.Controls.Events.OpenApplicationPartEvent>().Subscribe(DaldaVia.Windows.Controls.Events.DefaultHandler.DefaultOpenApplicationPartHandler.OpenApplicationPart);
		}

		/// <summary>
		/// Everything up to stopping the process service shares one try with an empty catch, so a
		/// failing Save skips Dispose and Stop, yet the logger is still shut down.
		/// </summary>
		protected override void OnExit(ExitEventArgs e)
		{
			Logger.Write(LogLevel.Detail, "OnExit");
			try
			{
				if (DaldaViaApplication.Current.ApplicationSettings != null)
				{
					DaldaViaApplication.Current.ApplicationSettings.Save();
				}
				DaldaViaApplication.Current.Dispose();
				if (processInformationService != null)
				{
					processInformationService.Stop();
				}
			}
			catch
			{
			}
			try
			{
				// A throw from Logger.Shutdown skips base.OnExit, since both share this try.
				Logger.Shutdown();
				base.OnExit(e);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Logs and shows any unhandled exception. ExceptionObject is typed object, so a value that
		/// is not an Exception gets only a generic log line. The finally disposes
		/// DaldaViaApplication.Current whatever happened.
		/// </summary>
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				var ex = e.ExceptionObject as Exception;
				if (ex != null)
				{
					Logger.Write(LogLevel.Critical, ex);
					DaldaVia.Windows.Controls.ErrorDialog.ShowErrorMessage(ex, true, true);
				}
				else
				{
					Logger.Write(LogLevel.Critical, "An unhandled exception occurred.");
				}
			}
			catch (Exception ex)
			{
				// Fallback when logging or the error dialog fails; its own empty catch keeps a
				// second failure from leaving the handler.
				try
				{
					Logger.Write(LogLevel.Critical, ex);

					MessageBox.Show(ex.ToString(), "Error"); ;
				}
				catch
				{
				}
			}
			finally
			{
				// Making sure each connection from current application instance to other applications (e.g. interactive service) is correctly disposed.
				DaldaViaApplication.Current.Dispose();
			}
		}
	}
}
