/*
 * Runs the Squirrel-based self-update cycle for the desktop apps, and also handles the Squirrel
 * install, update and uninstall hooks. Setup first lets Squirrel dispatch any hook arguments. It
 * then starts a background loop that waits a startup delay and, at each interval, calls Check,
 * which queries the update server, lets the caller's callback accept, downloads and applies the
 * releases, and offers a restart. Every step shares one lazily built UpdateManager whose URL
 * carries client details, and that manager is disposed after each check and each hook pass so the
 * next use builds it again. On first install, an older MSI-based install is found, its processes
 * are stopped through Restart Manager or by force, and its uninstaller is started.
 */
using Microsoft.QueryStringDotNET;
using Squirrel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Properties;

namespace DaldaVia.UI
{
    /// <summary>
    /// Create instances through Setup, which fills the callbacks and starts the loop, or use
    /// UpdateNow for a one-off update; a bare instance has null callbacks.
    /// </summary>
    public class SquirrelUpdate : IDisposable
    {
        /// <summary>
        /// Runs once per process before first use of the type, and registers a single UpdateLogger
        /// so that Squirrel's internal messages reach the application Logger.
        /// </summary>
        static SquirrelUpdate()
        {
            var l = new UpdateLogger();
            Squirrel.SimpleSplat.SquirrelLocator.CurrentMutable.Register(() => l, typeof(Squirrel.SimpleSplat.ILogger));
        }

        public SquirrelUpdate()
        {
            // Disposes the shared manager when the process exits; Dispose removes this handler
            // again.
            AppDomain.CurrentDomain.ProcessExit += ProcessExit;

            Cancellation = new CancellationTokenSource();
        }

        ~SquirrelUpdate()
        {
            // Finalizer path: only releases the manager and the ProcessExit subscription, because
            // disposedValue makes the cleanup run at most once.
            Dispose(false);
        }

        /// <summary>
        /// Raised from the background check with a localized step text before checking, downloading
        /// and applying; it is not raised on the UI thread, so handlers must marshal themselves.
        /// </summary>
        public event EventHandler<string> OnCurrentStep;
        /// <summary>
        /// Receives whatever progress values Squirrel passes to the progress callback during the
        /// second check, the download and the apply.
        /// </summary>
        public event EventHandler<int> OnProgress;

        /// <summary>
        /// Cancels both the startup delay and the interval waits of the check loop; Check also
        /// returns early once it is signalled.
        /// </summary>
        private CancellationTokenSource Cancellation { get; set; }

        /// <summary>
        /// Lazily created on first get from the URL that BuildUri returns at that moment, so client
        /// details such as the service user reflect the settings current at creation.
        /// </summary>
        private UpdateManager Manager
        {
            get
            {
                if (manager == null)
                {
                    var uri = BuildUri();
                    manager = new UpdateManager(uri);
                }

                return manager;
            }
            set
            {
                // The field is cleared before Dispose runs, so a later get builds a fresh manager
                // instead of returning the disposed one; assigning null is how callers release it.
                var m = manager;
                manager = null;
                m?.Dispose();
                manager = value;
            }
        }

        /// <summary>
        /// The check loop started by Setup; Shutdown waits on it after cancelling.
        /// </summary>
        private Task Task { get; set; }

        /// <summary>
        /// Asked whether to install the found releases, with true meaning accept; the retry without
        /// deltas skips this question.
        /// </summary>
        private Func<UpdateInfo, SquirrelUpdate, Task<bool>> OnUpdateAvailable { get; set; }

        /// <summary>
        /// Asked after releases are applied; true restarts the apps together with their companions.
        /// </summary>
        private Func<Task<bool>> OnRestartPending { get; set; }

        public static bool IsInstalled()
        {
            // True only when no configuration name came from the command line and the process runs
            // from a Squirrel-managed location.
            return string.IsNullOrEmpty(IdentifierHelper.CommandLineConfigurationName) && ProcessHelper.IsSquirrelManaged();
        }

        public static SquirrelUpdate Setup(Func<UpdateInfo, SquirrelUpdate, Task<bool>> onUpdateAvailable, Func<Task<bool>> onRestartPending, string[] startupArgs = null)
        {
            // Values are parsed with the invariant culture, so "1.5" works on any locale; a
            // missing or unparsable setting yields the default of 1.5 minutes (90 seconds).
            if(!double.TryParse(ConfigurationManager.AppSettings["Squirrel:UpdateCheckDelayMinutes"], NumberStyles.Float, CultureInfo.InvariantCulture, out double delayInMinutes))
            {
                delayInMinutes = 1.5;
            }

            if (!double.TryParse(ConfigurationManager.AppSettings["Squirrel:UpdateCheckIntervalMinutes"], NumberStyles.Float, CultureInfo.InvariantCulture, out double interval))
            {
                // Default interval of 600 minutes between checks, that is 10 hours.
                interval = 10 * 60 /* 10 h*/;
            }

            SquirrelUpdate update = new SquirrelUpdate();
            update.OnUpdateAvailable = onUpdateAvailable;
            update.OnRestartPending = onRestartPending;
            // Hook handling only happens when the caller passes its command line; without it the
            // instance just starts the check loop.
            if (startupArgs != null)
            {
                // Squirrel calls at most one of these callbacks, depending on the hook argument it
                // finds. For install, update, obsolete and uninstall it ends the process after the
                // callback returns, which is why each callback shuts the Logger down last.
                SquirrelAwareApp.HandleEvents(
                onInitialInstall: (v) =>
                {
                    Logger.Write(LogLevel.Info, "Squirrel.onInitialInstall: {0}", v);

                    // Each Squirrel call goes through Try, so one failing shortcut or registry
                    // step is logged and the remaining steps still run.
                    Try(() => update.Manager.CreateUninstallerRegistryEntry());
                    Try(() => update.Manager.CreateShortcutsForExecutable("DaldaVia.UI.exe", ShortcutLocation.StartMenu, false));
                    Try(() => update.Manager.CreateShortcutsForExecutable("DaldaVia.SignalTracker.UI.exe", ShortcutLocation.StartMenu, false));
                    SetupRedirect("DaldaVia.ExecuteScript.exe", v);

                    // LegacyUninstall returns true only when an older MSI install was found. In
                    // that case SignalTracker autorun is forced on; otherwise only autoruns that
                    // are already enabled are rewritten.
                    UpdateAutorun(LegacyUninstall());

                    Logger.Write(LogLevel.Info, "Squirrel.onInitialInstall: {0} done.", v);

                    Logger.Shutdown();
                },
                onAppUpdate: (v) =>
                {
                    Logger.Write(LogLevel.Info, "Squirrel.onAppUpdate: {0}", v);

                    Try(() => update.Manager.CreateUninstallerRegistryEntry());
                    Try(() => update.Manager.CreateShortcutsForExecutable("DaldaVia.UI.exe", ShortcutLocation.StartMenu, false));
                    Try(() => update.Manager.CreateShortcutsForExecutable("DaldaVia.SignalTracker.UI.exe", ShortcutLocation.StartMenu, false));
                    SetupRedirect("DaldaVia.ExecuteScript.exe", v);

                    // On update, false means only the autorun entries that are already enabled get
                    // rewritten, so their command line follows the new install.
                    UpdateAutorun(false);

                    Logger.Write(LogLevel.Info, "Squirrel.onAppUpdate: {0} done.", v);

                    Logger.Shutdown();
                },
                onAppObsoleted: (v) =>
                {
                    Logger.Write(LogLevel.Info, "Squirrel.onAppObsoleted: {0}", v);
                    // Do nothing.

                    Logger.Shutdown();
                },
                onAppUninstall: (v) =>
                {
                    Logger.Write(LogLevel.Info, "Squirrel.onAppUninstall: {0}", v);

                    Try(() => update.Manager.RemoveShortcutsForExecutable("DaldaVia.UI.exe", ShortcutLocation.StartMenu));
                    Try(() => update.Manager.RemoveShortcutsForExecutable("DaldaVia.SignalTracker.UI.exe", ShortcutLocation.StartMenu));
                    // Both autorun entries are disabled unconditionally, whether or not they were
                    // enabled.
                    MagicKeyHelper.DisableAutorun(IdentifierHelper.SignalTrackerKey);
                    MagicKeyHelper.DisableAutorun(IdentifierHelper.DaldaViaUIKey);

                    Try(() => update.Manager.RemoveUninstallerRegistryEntry());

                    Logger.Write(LogLevel.Info, "Squirrel.onAppUninstall: {0} done.", v);

                    Logger.Shutdown();
                },
                onFirstRun: () =>
                {
                    Logger.Write(LogLevel.Info, "Squirrel.onFirstRun");

                    // First run kills any other running UI or SignalTracker process and blocks
                    // until none is left.
                    WaitForLegacyTermination();
                },
                commandLineArgs: startupArgs);
                // Releases the manager used by the hooks so the check loop builds a new one with a
                // fresh URL.
                update.Manager = null;
            }

            // The first check happens only after the startup delay; cancelling during that delay
            // cancels the token passed to the delay.
            update.Task = Task.Delay(TimeSpan.FromMinutes(delayInMinutes), update.Cancellation.Token)
                .ContinueWith(async t =>
                {
                    try
                    {
                        while (!update.Cancellation.IsCancellationRequested)
                        {
                            // An unconfigured application still waits a full interval before the
                            // next look, so configuring it does not trigger an immediate check.
                            if (!DaldaViaApplication.Current.ApplicationSettings.IsConfigured)
                            {
                                // Skip
                                Logger.Write(LogLevel.Warn, "Squirrel.Check: Skipping given that service user is still empty.");
                            }
                            else
                            {
                                try
                                {
                                    // Check failures are logged and never end the loop; only
                                    // cancellation stops it.
                                    await update.Check().ConfigureAwait(false);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Write(LogLevel.Warn, ex, "Squirrel.Check.Loop");
                                }
                            }

                            try
                            {
                                // Cancelling during this wait throws TaskCanceledException, which
                                // is swallowed so the while condition can end the loop quietly.
                                await Task.Delay(TimeSpan.FromMinutes(interval), update.Cancellation.Token).ConfigureAwait(false);
                            }
                            catch (TaskCanceledException)
                            {
                            }
                            catch (Exception ex)
                            {
                                Logger.Write(LogLevel.Warn, ex, "Squirrel.Check.Loop");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Warn, ex, "Squirrel.Setup");
                    }
                }, TaskContinuationOptions.LongRunning).Unwrap().DebugWriteExceptions();

            return update;
        }

        public static void UpdateNow()
        {
            // Logged at Warn on purpose so forced updates stand out in the log.
            Logger.Write(LogLevel.Warn, "Squirrel.UpdateNow forced.");

            if (!IsInstalled())
            {
                Logger.Write(LogLevel.Error, "Squirrel: not found.");
                return;
            }

            SquirrelUpdate update = new SquirrelUpdate();
            // Blocks the caller until Squirrel's UpdateApp finishes, then disposes the temporary
            // manager; no callbacks or events are involved.
            DaldaVia.Common.TaskExtensions.RunSync(() => update.Manager.UpdateApp());
            update.Manager = null;
        }

        public void Shutdown()
        {
            // Stops the loop at its next wait or delay; Task.Wait then blocks until the loop task
            // completes.
            Cancellation.Cancel();
            Task.Wait();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                // Assigning null disposes the current UpdateManager through the property setter.
                Manager = null;
                AppDomain.CurrentDomain.ProcessExit -= ProcessExit;

                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Writes a launcher script next to the versioned app folder so a fixed path keeps working
        /// across updates.
        /// </summary>
        private static void SetupRedirect(string binaryName, System.Version version)
        {
            // Create batch file redirecting to setup folder
            var appFolderName = $"app-{version.Major}.{version.Minor}.{version.Build}";
            var redirectCommand = $"{Path.GetFileNameWithoutExtension(binaryName)}.cmd";

            var redirectDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // The script goes into the parent of the running executable's folder. For
            // "DaldaVia.ExecuteScript.exe" the file is "DaldaVia.ExecuteScript.cmd".
            var redirectPath = Path.Combine(redirectDir, "..", redirectCommand);
            var appPath = Path.GetFullPath(Path.Combine(redirectDir, "..", appFolderName));
            // pushd makes the app folder the working directory, %* forwards all script arguments
            // to the binary, and popd restores the caller's directory.
            var redirectText = $"@echo off\r\npushd {appPath} & {binaryName} %* & popd";

            // Overwrites any existing script, so every install or update points the script at the
            // current version folder.
            File.WriteAllText(redirectPath, redirectText);
        }

        /// <summary>
        /// Rewriting an enabled entry replaces its command with the current call, which refreshes
        /// the path after an update.
        /// </summary>
        private static void UpdateAutorun(bool forceSignalTrackerAutorun)
        {
            if (forceSignalTrackerAutorun || MagicKeyHelper.GetAutorunState(IdentifierHelper.SignalTrackerKey))
            {
                MagicKeyHelper.EnableAutorun(IdentifierHelper.SignalTrackerKey, ProcessHelper.SignalTrackerCall);
            }
            if(MagicKeyHelper.GetAutorunState(IdentifierHelper.DaldaViaUIKey))
            {
                MagicKeyHelper.EnableAutorun(IdentifierHelper.DaldaViaUIKey, ProcessHelper.DaldaViaCall);
            }
        }

        /// <summary>
        /// Despite the name, this kills every process with either app name except the current one,
        /// wherever it runs from.
        /// </summary>
        private static void WaitForLegacyTermination()
        {
            // Terminate running applications
            var myPid = Process.GetCurrentProcess().Id;
            // The install path is computed here but takes no part in which processes are selected.
            var installPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), ".."));
            var done = false;
            var failed = new HashSet<int>();
            try
            {
                while (!done)
                {
                    // Union merges both name lists; the current process is excluded so the
                    // first-run instance never kills itself.
                    var processes = Process
                        .GetProcessesByName("DaldaVia.UI")
                        .Union(Process.GetProcessesByName("DaldaVia.SignalTracker.UI"))
                        .Where(p => p.Id != myPid && !failed.Contains(p.Id))
                        .ToList();
                    done = processes.Count == 0;
                    if (!done)
                    {
                        try
                        {
                            // If one Kill throws, the remaining processes in this round are
                            // skipped; the next round, after two seconds, collects and tries them
                            // again.
                            processes.ForEach(p =>
                            {
                                try
                                {
                                    p.Kill();
                                }
                                catch
                                {
                                    failed.Add(p.Id);
                                    throw;
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            Logger.Write(LogLevel.Warn, ex, "Could not kill legacy processes.");
                        }
                        // The loop exits only after a pass finds no matching process, so it keeps
                        // polling every two seconds until all are gone or could not be killed.
                        Thread.Sleep(2000);
                    }
                }

                Logger.Write(LogLevel.Info, "Squirrel.WaitForLegacyTermination: done.");
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Warn, ex, "Error while waiting for legacy processes to exit.");
            }
        }

        /// <summary>
        /// P/Invoke declarations for the Windows Restart Manager, which
        /// LegacyKillWithRestartManager uses to close the old executables.
        /// </summary>
        private class NativeMethods
        {
            /// <summary>
            /// Registers files by full path; the code passes no processes and no services, with
            /// null arrays and zero counts.
            /// </summary>
            [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
            public static extern int RmRegisterResources(
                uint pSessionHandle,
                uint nFiles,
                string[] rgsFilenames,
                uint nApplications,
                [In]
                RM_UNIQUE_PROCESS[] rgApplications,
                uint nServices,
                string[] rgsServiceNames);

            /// <summary>
            /// Opens a session identified by the caller's session key string and returns its handle
            /// through pSessionHandle; zero means success.
            /// </summary>
            [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
            public static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags,
                string strSessionKey);

            [DllImport("rstrtmgr.dll")]
            public static extern int RmEndSession(uint pSessionHandle);

            /// <summary>
            /// Shuts down the applications that use the registered resources; zero means success,
            /// and no status callback is passed here.
            /// </summary>
            [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern int RmShutdown([MarshalAs(UnmanagedType.U4)] int dwSessionHandle, [MarshalAs(UnmanagedType.U4)] RM_SHUTDOWN_TYPE lActionFlags, [MarshalAs(UnmanagedType.FunctionPtr)] RM_WRITE_STATUS_CALLBACK fnStatus);

            private NativeMethods()
            {
            }

            public delegate void RM_WRITE_STATUS_CALLBACK([MarshalAs(UnmanagedType.U4)] int nPercentComplete);

            [Flags]
            public enum RM_SHUTDOWN_TYPE
            {
                /// <summary>
                /// RmForceShutdown is the flag passed, so apps are closed even if they do not
                /// respond to a shutdown request.
                /// </summary>
                RmForceShutdown = 0x1,
                RmShutdownOnlyRegistered = 0x10
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct RM_UNIQUE_PROCESS
            {
                public int dwProcessId;

                public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
            }

            public const int RmRebootReasonNone = 0;
        }

        /// <summary>
        /// Returns false when no legacy install info exists, and true otherwise, even if stopping
        /// processes or starting the uninstaller failed.
        /// </summary>
        private static bool LegacyUninstall()
        {
            if (!MagicKeyHelper.GetLegacyInstallInfo(out var displayName, out var installLocation))
                return false;

            // Restart Manager is tried first; the forced kill by install path runs only when it
            // reports failure.
            if (!LegacyKillWithRestartManager(installLocation))
            {
                LegacyKillWithForce(installLocation);
            }

            try
            {
                Logger.Write(LogLevel.Info, "Removing legacy MSI installation.");
                var process = new Process();
                //start msiexec with silent parameters
                process.StartInfo.FileName = "msiexec.exe";
                // As many leading characters are cut from the returned display name as
                // "msiexec.exe" has (11). A value like "msiexec.exe /x…" therefore keeps only its
                // arguments, followed by /qb for basic UI and /norestart.
                process.StartInfo.Arguments = string.Format("{0} /qb /norestart", displayName.Substring(process.StartInfo.FileName.Length));
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Start does not wait for msiexec to exit, so the next log line marks the launch,
                // not a completed removal.
                process.Start();
                Logger.Write(LogLevel.Info, "Removed legacy MSI installation.");
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, "Failed removing legacy MSI installation.");
            }

            return true;
        }

        private static void LegacyKillWithForce(string installLocation)
        {
            try
            {
                Logger.Write(LogLevel.Info, "Terminating legacy processes with force.");
                // Convert install location to path
                installLocation = Path.GetFullPath(installLocation.TrimEnd('\\'));
                var processes = Process
                    .GetProcessesByName("DaldaVia.UI")
                    .Union(Process.GetProcessesByName("DaldaVia.SignalTracker.UI"))
                    .Where(p => p.MainModule != null && string.Equals(Path.GetFullPath(Path.GetDirectoryName(p.MainModule.FileName)), installLocation, StringComparison.OrdinalIgnoreCase))
                    .ToList();
                Logger.Write(LogLevel.Warn, "Terminating {0} processes in {1}.", processes.Count(), installLocation);
                // Any exception, such as reading MainModule of an inaccessible process, ends the
                // attempt with an error log and kills nothing further.
                processes.ForEach(p => p.Kill());
                Logger.Write(LogLevel.Info, "Terminating legacy processes with force - done.");
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, "Error while terminating legacy processes with force.");
            }
        }

        /// <summary>
        /// Returns true only when starting the session, registering the two executables and the
        /// forced shutdown all return zero; every other path returns false.
        /// </summary>
        private static bool LegacyKillWithRestartManager(string installLocation)
        {
            uint handle = 0;
            int result = -1;
            bool sessionStarted = false;
            try
            {
                Logger.Write(LogLevel.Info, "Terminating legacy processes via restart manager.");
                // A new GUID string serves as the session key, so each call opens its own session.
                var sessionKey = Guid.NewGuid().ToString();
                result = NativeMethods.RmStartSession(out handle, 0, sessionKey);
                if (result != 0)
                {
                    Logger.Write(LogLevel.Error, "Failed terminating legacy processes via restart manager: RmStartSession failed: {0}", result);
                    return false;
                }
                sessionStarted = true;

                string[] resources = new string[] { Path.Combine(installLocation, "DaldaVia.UI.exe"), Path.Combine(installLocation, "DaldaVia.SignalTracker.UI.exe") };
                result = NativeMethods.RmRegisterResources(handle, (uint)resources.Length, resources, 0, null, 0, null);
                if (result != 0)
                {
                    Logger.Write(LogLevel.Error, "Failed terminating legacy processes via restart manager: Could not register resources: {0}", result);
                    return false;
                }

                result = NativeMethods.RmShutdown((int)handle, NativeMethods.RM_SHUTDOWN_TYPE.RmForceShutdown, null);
                if (result != 0)
                {
                    Logger.Write(LogLevel.Error, "Failed terminating legacy processes via restart manager: Could not shutdown: {0}", result);
                    return false;
                }

                Logger.Write(LogLevel.Info, "Terminated legacy processes via restart manager.");
                return true;
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, "Failed terminating legacy processes via restart manager.");
            }
            finally
            {
                // Shutdown called implies end session
                //
                // https://docs.microsoft.com/en-us/windows/win32/api/restartmanager/nf-restartmanager-rmshutdown
                // RmShutdown forces applications and services to shut down when successful.
                // An application's instance is terminated after it calls the RmEndSession function
                // to end its Restart Manager session or when the Restart Manager session that started
                // the application shuts down.
                try
                {
                    // The session is ended whenever RmStartSession succeeded.
                    if (sessionStarted)
                    {
                        NativeMethods.RmEndSession(handle);
                    }
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Runs work, logs any exception at the given level (Warn by default) and never rethrows,
        /// so a sequence of calls continues past failures.
        /// </summary>
        private static void Try(Action work, LogLevel logLevel = LogLevel.Warn)
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                Logger.Write(logLevel, ex);
            }
        }

        private void ProcessExit(object sender, EventArgs e)
        {
            // Disposes the shared manager through the setter when the process ends.
            Manager = null;
        }

        /// <summary>
        /// With ignoreDeltaUpdates true, this pass only accepts full packages and installs without
        /// asking OnUpdateAvailable.
        /// </summary>
        private async Task Check(bool ignoreDeltaUpdates)
        {
            if (Cancellation.Token.IsCancellationRequested)
                return;

            Logger.Write(ignoreDeltaUpdates ? LogLevel.Warn : LogLevel.Fine, "Squirrel.CheckForUpdate {0}", ignoreDeltaUpdates ? "without deltas" : string.Empty);
            // This first query is made without progress reporting and decides whether anything is
            // offered at all.
            UpdateInfo u = await Manager.CheckForUpdate(ignoreDeltaUpdates, updaterIntention: UpdaterIntention.Update);
            if (u.ReleasesToApply.Any())
            {
                bool accept = ignoreDeltaUpdates || await OnUpdateAvailable(u, this);
                if (accept)
                {
                    Action<int> progress = (i) =>
                    {
                        OnProgress?.Invoke(this, i);
                    };

                    OnCurrentStep?.Invoke(this, Resources.UpdateProgress_CheckForUpdate);
                    // Checks again, this time with the progress callback, so the UI sees progress;
                    // the downloaded and applied releases come from this second result.
                    u = await Manager.CheckForUpdate(ignoreDeltaUpdates, progress, UpdaterIntention.Update);

                    Logger.Write(LogLevel.Info, "Squirrel.DownloadReleases: {0}", string.Join(", ", u.ReleasesToApply.Select(r => r.Version.ToString())));
                    OnCurrentStep?.Invoke(this, Resources.UpdateProgress_DownloadReleases);
                    await Manager.DownloadReleases(u.ReleasesToApply, progress);

                    // A missing installed version is logged as "0", so a first install logs "from
                    // 0 to" the new version.
                    var fromVersion = u.CurrentlyInstalledVersion == null ? "0" : u.CurrentlyInstalledVersion.Version.ToString();
                    Logger.Write(LogLevel.Info, "Squirrel.ApplyReleases: from {0} to {1}", fromVersion, u.FutureReleaseEntry.Version);

                    // A shutdown block reason is set on the main window through the dispatcher, so
                    // Windows holds off shutdown while releases are being applied.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ApplicationHelper.ShutdownBlockReasonCreate(
                            new WindowInteropHelper(Application.Current.MainWindow).Handle,
                            "DaldaVia Update");
                    });

                    try
                    {
                        OnCurrentStep?.Invoke(this, Resources.UpdateProgress_ApplyReleases);
                        string result = await Manager.ApplyReleases(u, progress);

                        Logger.Write(LogLevel.Fine, "Squirrel.ApplyReleases.Result: {0}", result);
                    }
                    finally
                    {
                        // Clears the block reason once ApplyReleases has returned or thrown.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ApplicationHelper.ShutdownBlockReasonDestroy(
                                new WindowInteropHelper(Application.Current.MainWindow).Handle);
                        });
                    }

                    Logger.Write(LogLevel.Info, "Squirrel.Done");

                    // Restart happens only if the callback agrees; otherwise the new version is
                    // used on the next start.
                    if (await OnRestartPending())
                        ProcessHelper.RestartWithCompanions();
                }
                else
                {
                    Logger.Write(LogLevel.Fine, "Squirrel: Declined to update to {0}.", u.FutureReleaseEntry.Version);
                }
            }
            else
            {
                Logger.Write(LogLevel.Fine, "Squirrel: No new releases available.");
            }

            Logger.Write(LogLevel.Fine, "Squirrel.Done");
        }

        /// <summary>
        /// Runs one check with deltas; if it throws, it retries once with full packages only, and
        /// an exception from the retry propagates to the loop.
        /// </summary>
        private async Task Check()
        {
            try
            {
                bool ignoreDeltaUpdates = false;
                try
                {
                    await Check(ignoreDeltaUpdates);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Warn, ex, "Squirrel.Check");
                    ignoreDeltaUpdates = true;
                }

                if (ignoreDeltaUpdates)
                    await Check(ignoreDeltaUpdates);
            }
            finally
            {
                // Always drops the manager, so the next check builds a new one whose URL carries
                // the settings at that time.
                Manager = null;
            }
        }

        /// <summary>
        /// Appends client details to the configured update URL as query parameters; on a 64-bit
        /// process and OS this includes x64p=1 and x64os=1.
        /// </summary>
        private string BuildUri()
        {
            try
            {
                var uriBuilder = new UriBuilder(ConfigurationManager.AppSettings["Squirrel:UpdateUrl"]);
                QueryString query = new QueryString();
                // Each parameter is added separately through Try at Info level, so one failure
                // drops only that parameter.
                Try(() => query.Add("x64p", Environment.Is64BitProcess ? "1" : "0"), LogLevel.Info);
                Try(() => query.Add("x64os", Environment.Is64BitOperatingSystem ? "1" : "0"), LogLevel.Info);
                Try(() => query.Add("fxv", Environment.Version.ToString()), LogLevel.Info);
                Try(() => query.Add("tcv", typeof(SquirrelUpdate).Assembly.GetName().Version.ToString()), LogLevel.Info);
                Try(() => query.Add("osv", Environment.OSVersion.Version.ToString()), LogLevel.Info);
                // The service user and device id are sent only when the application and its
                // settings exist.
                if (DaldaViaApplication.Current != null && DaldaViaApplication.Current.ApplicationSettings != null)
                {
                    Try(() => query.Add("tcu", DaldaViaApplication.Current.ApplicationSettings.ServiceUser), LogLevel.Info);
                    Try(() => query.Add("did", DaldaViaApplication.Current.ApplicationSettings.DeviceId.ToString()), LogLevel.Info);
                }

                uriBuilder.Query = query.ToString();
                return uriBuilder.ToString();
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                // Any failure in building the URL falls back to the configured URL with no
                // parameters.
                return ConfigurationManager.AppSettings["Squirrel:UpdateUrl"];
            }
        }

        private UpdateManager manager;
        private bool disposedValue;

        private class UpdateLogger : Squirrel.SimpleSplat.ILogger
        {
            /// <summary>
            /// Reports Info as its level and ignores attempts to set it.
            /// </summary>
            Squirrel.SimpleSplat.LogLevel Squirrel.SimpleSplat.ILogger.Level
            {
                get { return Squirrel.SimpleSplat.LogLevel.Info; }
                set { }
            }

            public void Write([Localizable(false)] string message, Squirrel.SimpleSplat.LogLevel logLevel)
            {
                // Maps Squirrel levels one to one onto the application's levels; any level not
                // listed stays Fine.
                var level = DaldaVia.Common.LogLevel.Fine;
                switch (logLevel)
                {
                    case Squirrel.SimpleSplat.LogLevel.Debug:
                        level = DaldaVia.Common.LogLevel.Fine;
                        break;
                    case Squirrel.SimpleSplat.LogLevel.Error:
                        level = DaldaVia.Common.LogLevel.Error;
                        break;
                    case Squirrel.SimpleSplat.LogLevel.Fatal:
                        level = DaldaVia.Common.LogLevel.Fatal;
                        break;
                    case Squirrel.SimpleSplat.LogLevel.Info:
                        level = DaldaVia.Common.LogLevel.Info;
                        break;
                    case Squirrel.SimpleSplat.LogLevel.Warn:
                        level = DaldaVia.Common.LogLevel.Warn;
                        break;
                }
                Logger.Write(level, "Squirrel.Internal: {0}", message);
            }
        }
    }
}
