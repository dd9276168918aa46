/*
 * Boots the desktop client: builds the MEF container, sets up logging and update handling, checks
 * the sync framework, stores the user's culture and opens an IPC endpoint through which another
 * process can bring the main window forward. OnStartup keeps a fixed order: the container exists
 * before the base startup and the shell export are used, and logging is set up before anything
 * writes to it. The update handle made at startup is shut down and disposed in OnExit. A sync
 * period checker can end the session when the last synchronization is too old, and a shell event
 * hook drops the signal tracker module when its assembly is missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Dialogs.Update;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Sync;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.UI.Properties;
using DaldaVia.UI.Shell;
using DaldaVia.Windows.Controls;

using Telerik.Windows.Controls;
using DaldaVia.Windows.Controls.Properties;


namespace DaldaVia.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : ApplicationBase
    {
        /// <summary>
        /// Kept for the app's lifetime so the checker and its SyncReminder handler stay referenced
        /// after InitializeSyncPeriodChecker returns.
        /// </summary>
        private SyncPeriodChecker syncPeriodChecker;

        /// <summary>
        /// Gets or sets the managed update.
        /// </summary>
        /// <value>
        /// The managed update.
        /// </value>
        private SquirrelUpdate Update { get; set; }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Application.Startup" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.StartupEventArgs" /> that contains the event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // The MEF container of this program: its own assembly and the suite's assemblies beside it (shell, modules,
            // controls, feature providers), set before anything asks CompositionCatalog.Current for exports.
            CompositionCatalog.Current = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(App).Assembly), new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "DaldaVia.*.dll")), true);

            // In Windows 7 and above, a process can explicitly declare that it is grouped with related processes under 
            // a particular taskbar button. This is done by setting the same unique AppID on the initial window of the application.
            // https://msdn.microsoft.com/en-us/library/windows/desktop/dd391569(v=vs.85).aspx
            ApplicationHelper.SetAppUserModelId(@"com.squirrel.DaldaVia.DaldaVia.UI");

            TLS.SetupClientProtocols();

            // May be null; every later use checks for null first, and a null result counts as a
            // normal start (see the start flag below).
            UICommandLineOptions commandLineOptions = GetCommandLineOptions(e.Args);
            if ((commandLineOptions != null) && commandLineOptions.IsSquirrelSetupOperation)
            {
                // We log these special commands in an separate log file
                Logger.Initialize(IdentifierHelper.CreateLogFileName(@"Update"), LogLevel.Information);
            }
            else
            {
                Logger.Initialize(IdentifierHelper.CreateLogFileName(@"UI"), LogLevel.Information);
            }

            if ((commandLineOptions != null) && commandLineOptions.ForceUpdate)
            {
                // With the ForceUpdate option the update runs here, then a clean shutdown is
                // requested.
                SquirrelUpdate.UpdateNow();

                this.ShutdownClean();
            }

            // Update stays null when the app is not installed through the updater, which is why
            // OnExit checks it before shutting it down.
            if (SquirrelUpdate.IsInstalled())
            {
                this.Update = SquirrelUpdate.Setup(
                    // callback, wait until setup finished or app needs to restart etc.
                    (v, s) =>
                    {
                        // Setup gets a task that completes only once something publishes
                        // UpdateSoftwareVersionEvent; NewerVersionAvailableEvent is raised first,
                        // with a null payload.
                        var tcs = new TaskCompletionSource<bool>();
                        EventAggregator.Instance.GetEvent<NewerVersionAvailableEvent>().Publish(null);

                        EventAggregator.Instance.GetEvent<UpdateSoftwareVersionEvent>().Subscribe(
                            o =>
                            {
                                // The publishing thread's cultures are captured here and reapplied
                                // on the dispatcher thread, so the dialog's resource strings
                                // resolve in the same culture as the code that raised the event.
                                var culture = Thread.CurrentThread.CurrentCulture;
                                var uiCulture = Thread.CurrentThread.CurrentUICulture;
                                Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    Thread.CurrentThread.CurrentCulture = culture;
                                    Thread.CurrentThread.CurrentUICulture = uiCulture;

                                    // The dialog cannot be closed and hides its maximize button;
                                    // its progress runs from 0 to 100 and starts at 0 with an
                                    // empty step text.
                                    var dlg = new ModalWindow() { Title = DaldaVia.Windows.Controls.Properties.Resources.UpdateProgressDialog_Title };
                                    UpdateProgressDialog progressDialog = new UpdateProgressDialog();
                                    dlg.Content = progressDialog;
                                    dlg.CanClose = false;
                                    dlg.HideMaximizeButton = true;


                                    progressDialog.Minimum = 0;
                                    progressDialog.Maximum = 100;
                                    progressDialog.Value = 0;
                                    progressDialog.CurrentStep = String.Empty;

                                    // Step names and progress values that s reports during the
                                    // update are pushed straight into the dialog.
                                    s.OnCurrentStep += (sender, arg) => { progressDialog.CurrentStep = arg; };
                                    s.OnProgress += (sender, arg) => { progressDialog.Value = arg; };

                                    dlg.ShowDialog();
                                }));

                                // BeginInvoke only queues the dialog, so the task completes right
                                // after queuing, not when the update or dialog finishes;
                                // TrySetResult keeps later publications of the event from failing
                                // on an already completed task.
                                tcs.TrySetResult(true);
                            }, true);

                        return tcs.Task;
                    },
                    // callback after the first run has been finished
                    () => Task.FromResult(true), e.Args);
            }

            // Without the sync framework the error is logged and a clean shutdown with exit code
            // -1 is requested.
            if (!SyncFx.EnsureInstalled())
            {
                Logger.Write(LogLevel.Error, @"Sync framework not available.");
                this.ShutdownClean(-1);
            }

            // start when 'silent' argument is given or after squirrel update
            bool start = (commandLineOptions == null) || commandLineOptions.Silent || (commandLineOptions.WaitForPID > 0);

            // Saved before the user's culture setting is read and possibly changed below, so the
            // original default stays available.
            CultureInfoHelper.OriginalDefaultCulture = CultureInfo.CurrentCulture;

            ApplicationHelper.EnableStartupOptimizations();

            // Set the error report function to use
            ErrorDialog.SendErrorReportFunction = DaldaVia.Programmability.ErrorReportHandler.SendErrorReport;

            ApplicationHelper.SendLogEmail = DaldaVia.Programmability.ErrorReportHandler.SendLogMail;

            DaldaVia.Windows.Controls.SplashScreen splashScreen = null;

            // The splash appears only when start is false: options were parsed, Silent is off and
            // WaitForPID is not positive; for example WaitForPID 1234 sets start and skips the
            // splash.
            if (!start)
            {
                splashScreen = new DaldaVia.Windows.Controls.SplashScreen(typeof(App).Assembly, @"SplashScreen.png");
                splashScreen.Show(false, false);
            }

            DaldaViaApplicationSuiteInitializer.SetGlobalApplicationResources();

            // intialize the theme
            Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Telerik.Windows.Controls.Windows8Theme();

            base.OnStartup(e);

            // Everything in this block needs a running application with loaded settings; without
            // them only the IPC service below is started.
            if ((Current != null) && (DaldaViaApplication.Current.ApplicationSettings != null))
            {
                // Each clause guards the next: an initialized default connection, an environment,
                // a current user, and a user entity with the APP_CultureInfo relation set; only
                // then is the culture name read through it.
                if (DataContextConnections.Current.Any() && DataContextConnections.Default.Initialized
                    && (DataContextConnections.Default.DataContext.Environment != null)
                    && (DataContextConnections.Default.DataContext.Environment.CurrentUser != null)
                    && DataContextConnections.Default.DataContext.Environment.CurrentUser.Entity.Relations.Contains(@"APP_CultureInfo")
                    && (DataContextConnections.Default.DataContext.Environment.CurrentUser.GetMember(@"APP_CultureInfo") != null))
                {
                    string newCultureName = (string)((DaldaVia.Data.EntityObject)DataContextConnections.Default.DataContext.Environment.CurrentUser.GetMember(@"APP_CultureInfo")).GetMember(@"APP_CultureInfoName");

                    // The name is only written to the settings and saved, and only when it is
                    // non-null and differs from the stored one; the running thread's culture is
                    // not changed here.
                    if ((newCultureName != null) && (newCultureName != DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture))
                    {
                        Logger.Write(LogLevel.Debug, @"Updating ApplicationSettings.CurrentUICulture from {0} to {1}.", DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture, newCultureName);
                        DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture = newCultureName;
                        DaldaViaApplication.Current.ApplicationSettings.Save();
                    }
                }

                if (splashScreen != null)
                {
                   splashScreen.Close(TimeSpan.Zero);
                }

                InitializeSyncPeriodChecker();

                //Enable autorun signaltracker
                if (((DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.LastSyncDate > DateTime.MinValue)
                    && !DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.StartupBehaviorConfigured)
                    || ((commandLineOptions != null) && commandLineOptions.SquirrelFirstRun))
                {
                    // Autorun is set up when a sync has already happened (LastSyncDate above
                    // DateTime.MinValue) and startup behavior was never configured, or on the
                    // first run after installation. The flag is saved only when EnableAutorun
                    // reports success, so a failed attempt is repeated on the next start.
                    if (DaldaVia.Common.MagicKeyHelper.EnableAutorun(DaldaVia.UI.Common.IdentifierHelper.SignalTrackerKey, DaldaVia.UI.Common.ProcessHelper.SignalTrackerCall))
                    {
                        DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.StartupBehaviorConfigured = true;
                        DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.Save();
                    }
                }
                
                // Each time the shell model reports changed modules, the handler removes the
                // signal tracker entry if its assembly is missing.
                DaldaVia.UI.Common.Composition.CompositionCatalog.Current.GetExportedValue<DaldaVia.UI.Shell.ShellView>().Model.ModulesUpdated += RemoveSignalTrackerModuleIfNotInstalled;
                
                if (Application.Current == null)
                {
                    this.ShutdownClean(-1);
                }
            }

            // Start application IPC service
            try
            {
                // A RemotingException during registration is only logged at debug level, and
                // startup finishes without the IPC service.
                StartApplicationIPCServices();
            }
            catch (RemotingException remExc)
            {
                Logger.Write(LogLevel.Debug, remExc.Message);
            }

        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Application.Exit" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.Windows.ExitEventArgs" /> that contains the event data.</param>
        protected override void OnExit(ExitEventArgs e)
        {
            if (this.Update != null)
            {
                this.Update.Shutdown();
                this.Update.Dispose();
            }

            base.OnExit(e);
        }

        /// <summary>
        /// Starts the application IPC services.
        /// </summary>
        private static void StartApplicationIPCServices()
        {
            IpcServerChannel channel = new IpcServerChannel(IdentifierHelper.CreateIPCPortName(@"DaldaVia_UI_IPC"));
            ChannelServices.RegisterChannel(channel, false);

            // As a Singleton, one DaldaViaUIIPCMethods instance answers every client call made
            // under this object name on the channel.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(DaldaViaUIIPCMethods), @"DaldaViaUIIPCMethods", WellKnownObjectMode.Singleton);

        }

        /// <summary>
        /// Determines whether [is signal tracker installed].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is signal tracker installed]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsSignalTrackerInstalled()
        {
            // The module's presence is decided solely by this file existing in the executing
            // assembly's folder.
            return File.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"DaldaVia.UI.Modules.SignalTracker.dll"));
        }

        /// <summary>
        /// Removes the signal tracker module, if not installed.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="args">The arguments.</param>
        private void RemoveSignalTrackerModuleIfNotInstalled(object source, EventArgs args)
        {
            if (!IsSignalTrackerInstalled())
            {
                // source is used as the ShellViewModel; the entry is matched by full type name and
                // removed from both the module list and the instance map keyed by ObjectUuid
                // before the shell republishes that modules changed.
                var shellViewModel = source as ShellViewModel;
                var signalTrackerViewModel = shellViewModel.ApplicationModules
                    .Where(x => x.TypeName == @"DaldaVia.UI.Modules.SignalTracker.SignalTrackerModule")
                    .FirstOrDefault();
                // With no matching entry nothing is removed and nothing is republished.
                if (signalTrackerViewModel != null)
                {
                    shellViewModel.ApplicationModules.Remove(signalTrackerViewModel);
                    shellViewModel.ModuleInstances.Remove(signalTrackerViewModel.Module.ObjectUuid);
                    shellViewModel.PublishModulesUpdatedEvent();
                }
            }
        }

        /// <summary>
        /// Initializes and starts the sync period checker.
        /// </summary>
        private void InitializeSyncPeriodChecker()
        {
            this.syncPeriodChecker = new SyncPeriodChecker(this.Dispatcher);
            // When tooLong is true, the user gets an alert and the app shuts down; otherwise only
            // a warning is shown and the app keeps running. lastSync.Date is formatted with the
            // current culture's short date pattern "d".
            this.syncPeriodChecker.SyncReminder += (o, tooLong, lastSync, warningTill) => {
                if (tooLong)
                {
                    string msg = String.Format(DaldaVia.UI.Properties.Resources.App_SyncRequiredDescription, lastSync.Date.ToString(@"d"));

                    RadWindow.Alert(new DialogParameters()
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        Header = DaldaVia.UI.Properties.Resources.App_SyncRequiredTitle,
                        Content = msg
                    });
                    this.ShutdownClean();
                }
                else
                {
                    string msg = String.Format(DaldaVia.UI.Properties.Resources.App_SyncRequiredSoonDescription, lastSync.Date.ToString(@"d"));

                    RadWindow.Alert(new DialogParameters()
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        Header = DaldaVia.UI.Properties.Resources.App_SyncRequiredSoonTitle,
                        Content = msg
                    });
                }

                return;
            };

            // The handler is attached before Start, so any reminder raised once checking begins
            // has a receiver.
            syncPeriodChecker.Start();
        }

    }
}
