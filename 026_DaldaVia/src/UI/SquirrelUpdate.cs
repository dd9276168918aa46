/*
 * Wraps Squirrel updates for the UI process. Setup can first handle Squirrel's install, update,
 * obsolete, uninstall and first-run hooks from the startup arguments. It then starts a background
 * loop that waits a configured delay and checks for updates at a fixed interval. Each check asks a
 * callback whether to install, then downloads and applies the releases while Windows shutdown is
 * blocked, and finally asks whether to restart. All paths share one lazily built UpdateManager,
 * which is set to null after each use so its lock is released. Shutdown cancels the loop and waits
 * for it, and Dispose and process exit drop the manager.
 */
using Squirrel;
using Splat;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Properties;
using w = System.Windows;
using i = System.Windows.Interop;
using System.Net.Http;
using System.Configuration;
using LogLevel = DaldaVia.Common.LogLevel;
using Logger = DaldaVia.Common.Logger;

namespace DaldaVia.UI
{
    /// <summary>
    /// Thread safe squirrel update wrapper, that allows clean shutdowns.
    /// </summary>
    public class SquirrelUpdate : IDisposable
    {
        /// <summary>
        /// Runs once per type, before any instance exists, so Squirrel's internal Splat logging
        /// goes to the application Logger from the first manager onward.
        /// </summary>
        static SquirrelUpdate()
        {
            var logger = new UpdateLogger();
            Locator.CurrentMutable.Register(() => logger, typeof(Splat.ILogger));
        }

        /// <summary>
        /// Hooking ProcessExit lets the manager be disposed even when Dispose is never called;
        /// Dispose removes the hook. The token source is only assigned here, so once an instance is
        /// cancelled its loop cannot be started again.
        /// </summary>
        public SquirrelUpdate()
        {
            AppDomain.CurrentDomain.ProcessExit += ProcessExit;
            Cancellation = new CancellationTokenSource();
        }

        /// <summary>
        /// Dispose ignores its flag, so finalization also drops the manager and removes the
        /// ProcessExit hook.
        /// </summary>
        ~SquirrelUpdate()
        {
            Dispose(false);
        }

        /// <summary>
        /// OnCurrentStep receives a localized resource string as each stage of an accepted update
        /// begins. OnProgress forwards Squirrel's integer progress for the re-check, the download
        /// and the apply stages, so a subscriber sees it restart three times. Both can be raised
        /// off the UI thread.
        /// </summary>
        public event EventHandler<String> OnCurrentStep;
        public event EventHandler<Int32> OnProgress;

        /// <summary>
        /// Shutdown cancels it. That ends the initial delay, the interval wait and the loop, and
        /// makes Check(Boolean) return before it contacts the feed.
        /// </summary>
        private CancellationTokenSource Cancellation { get; set; }

        /// <summary>
        /// Created lazily, so a manager (and its lock) exists only between first use and the next
        /// reset. Setting it swaps the field under a lock before disposing the old value, so a getter
        /// racing the setter never sees a disposed instance.
        /// </summary>
        private UpdateManager Manager
        {
            get
            {
                lock (managerLock)
                {
                    if (manager == null)
                    {
                        // BuildUri reads configuration and application settings each time a
                        // manager is built, so a manager created after a settings change sends the
                        // new values.
                        var uri = BuildUri();
                        manager = new UpdateManager(uri);
                    }

                    return manager;
                }
            }
            set
            {
                UpdateManager oldValue;
                lock (managerLock)
                {
                    oldValue = manager;
                    manager = value;
                }
                // The old manager is disposed outside the lock, so a slow Dispose does not hold up
                // getters, which already see the new value.
                oldValue?.Dispose();
            }
        }
        private UpdateManager manager;
        private readonly Object managerLock = new Object();

        /// <summary>
        /// Holds the unwrapped loop task, which completes only when the loop ends. Shutdown waits
        /// on it.
        /// </summary>
        private Task Task { get; set; }
        /// <summary>
        /// Returns true to install the found releases. It receives this instance so the caller can
        /// subscribe to the progress events. It is only asked on a check that uses deltas.
        /// </summary>
        private Func<UpdateInfo, SquirrelUpdate, Task<Boolean>> OnUpdateAvailable { get; set; }
        /// <summary>
        /// Asked only after releases were applied. True restarts the application together with its
        /// companions.
        /// </summary>
        private Func<Task<Boolean>> OnRestartPending { get; set; }

        #region IsInstalled

        /// <summary>
        /// Returns true only when no configuration name came from the command line and the process
        /// is managed by Squirrel. UpdateNow refuses to run otherwise.
        /// </summary>
        public static Boolean IsInstalled()
        {
            return string.IsNullOrEmpty(IdentifierHelper.CommandLineConfigurationName) && ProcessHelper.IsSquirrelManaged();
        }
        #endregion

        #region Setup

        /// <summary>
        /// Both settings are parsed with the invariant culture, so "2.5" means 2.5 minutes on any
        /// locale. A missing or unparsable value falls back to 1.5 minutes for the first check and
        /// 600 minutes between checks. The method returns right after starting the loop, and the
        /// caller must later call Shutdown.
        /// </summary>
        public static SquirrelUpdate Setup(Func<UpdateInfo, SquirrelUpdate, Task<Boolean>> onUpdateAvailable, Func<Task<Boolean>> onRestartPending, String[] startupArgs = null)
        {
            if (!double.TryParse(ConfigurationManager.AppSettings["Squirrel:UpdateCheckDelayMinutes"], NumberStyles.Float, CultureInfo.InvariantCulture, out double delay))
            {
                delay = 1.5;
            }
            if (!double.TryParse(ConfigurationManager.AppSettings["Squirrel:UpdateCheckIntervalMinutes"], NumberStyles.Float, CultureInfo.InvariantCulture, out double interval))
            {
                interval = 600;
            }

            var update = new SquirrelUpdate();
            update.OnUpdateAvailable = onUpdateAvailable;
            update.OnRestartPending = onRestartPending;

            // With null arguments no hooks are handled and only the loop is started.
            if (startupArgs != null)
            {
                // Handle Squirrel events.
                SquirrelAwareApp.HandleEvents(
                    onInitialInstall: v =>
                    {
                        Logger.Write(LogLevel.Info, @"Squirrel.onInitialInstall: {0}", v);
                        // Fixup some registry keys Squirrel is not taking care of.
                        Try(() => update.Manager.CreateUninstallerRegistryEntry());
                        Try(() => update.Manager.CreateShortcutsForExecutable("DaldaVia.UI.exe", ShortcutLocation.StartMenu, false, null, null));
                        Try(() => update.Manager.CreateShortcutsForExecutable("DaldaVia.SignalTracker.UI.exe", ShortcutLocation.StartMenu, false, null, null));
                        // SetupRedirect is not wrapped in Try. If it throws, the exception leaves
                        // this hook and the autorun update after it does not run.
                        SetupRedirect("DaldaVia.ExecuteScript.exe", v);

                        // Update autorun state, legacy uninstall.
                        UpdateAutorun(LegacyUninstall());

                        Logger.Write(LogLevel.Info, @"Squirrel.onInitialInstall: {0} done.", v);
                        Logger.Shutdown();
                    },
                    onAppUpdate: v =>
                    {
                        Logger.Write(LogLevel.Info, @"Squirrel.onAppUpdate: {0}", v);

                        // Fixup some registry keys Squirrel is not taking care of.
                        Try(() => update.Manager.CreateUninstallerRegistryEntry());
                        Try(() => update.Manager.CreateShortcutsForExecutable("DaldaVia.UI.exe", ShortcutLocation.StartMenu, false, null, null));
                        Try(() => update.Manager.CreateShortcutsForExecutable("DaldaVia.SignalTracker.UI.exe", ShortcutLocation.StartMenu, false, null, null));
                        SetupRedirect("DaldaVia.ExecuteScript.exe", v);

                        // Update autorun state.
                        UpdateAutorun(false);

                        Logger.Write(LogLevel.Info, @"Squirrel.onAppUpdate: {0} done.", v);
                        Logger.Shutdown();
                    },
                    onAppObsoleted: v =>
                    {
                        Logger.Write(LogLevel.Info, @"Squirrel.onAppObsoleted: {0}", v);

                        Logger.Shutdown();
                    },
                    onAppUninstall: v =>
                    {
                        Logger.Write(LogLevel.Info, @"Squirrel.onAppUninstall: {0}", v);

                        // Remove some registry keys Squirrel left over.
                        Try(() => update.Manager.RemoveShortcutsForExecutable("DaldaVia.UI.exe", ShortcutLocation.StartMenu));
                        Try(() => update.Manager.RemoveShortcutsForExecutable("DaldaVia.SignalTracker.UI.exe", ShortcutLocation.StartMenu));

                        // Remove autorun entries.
                        MagicKeyHelper.DisableAutorun(IdentifierHelper.SignalTrackerKey);
                        // These calls are not wrapped in Try. An exception here skips the removal
                        // of the uninstaller entry below.
                        MagicKeyHelper.DisableAutorun(IdentifierHelper.DaldaViaUIKey);
                        Try(() => update.Manager.RemoveUninstallerRegistryEntry());

                        Logger.Write(LogLevel.Info, @"Squirrel.onAppUninstall: {0} done.", v);
                        Logger.Shutdown();
                    },
                    onFirstRun: () =>
                    {
                        Logger.Write(LogLevel.Info, @"Squirrel.onFirstRun");
                        // Blocks the hook's thread until no other DaldaVia.UI or SignalTracker.UI
                        // process is left or an error ends the wait.
                        WaitForLegacyTermination();
                    },
                    args: startupArgs);

                // Drop current manager after we did handle args, we never know when we will be
                // able to grab the lock file again...
                update.Manager = null;
            }

            // The continuation is async, so it is unwrapped and Task completes only when the loop
            // ends. Shutdown therefore waits for the loop to finish.
            update.Task = Task
                .Delay(TimeSpan.FromMinutes(delay), update.Cancellation.Token)
                .ContinueWith(async t =>
                {
                    try
                    {
                        // The continuation also runs when the initial delay was cancelled. In that
                        // case this condition is already false, and the loop exits without a
                        // check.
                        while (!update.Cancellation.IsCancellationRequested)
                        {
                            // Unconfigured settings skip the check but still wait a full interval
                            // before testing again. The interval starts after a check ends. With
                            // the defaults, the first check runs 1.5 minutes after Setup. If that
                            // check spends 5 minutes downloading, the next one starts about 605
                            // minutes after the first began.
                            if (DaldaViaApplication.Current.ApplicationSettings.IsConfigured)
                            {
                                try
                                {
                                    // A failed check is logged and the loop goes on, so one bad
                                    // feed response does not stop later checks.
                                    await update.Check().ConfigureAwait(false);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Write(LogLevel.Warning, ex, @"Squirrel.Check.Loop");
                                }
                            }
                            else
                            {
                                Logger.Write(LogLevel.Warning, @"Squirrel.Check: Skipping given that service user is still empty.");
                            }
                            // Wait for a full interval or for cancellation
                            try
                            {
                                // A TaskCanceledException here comes from Shutdown. It is
                                // swallowed so that the while condition ends the loop, instead of
                                // the outer catch logging it as an error.
                                await Task.Delay(TimeSpan.FromMinutes(interval), update.Cancellation.Token).ConfigureAwait(false);
                            }
                            catch (TaskCanceledException)
                            {
                            }
                            catch (Exception ex)
                            {
                                Logger.Write(LogLevel.Warning, ex, @"Squirrel.Check.Loop");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached only by an exception outside the per-check and per-wait
                        // handlers. It is logged, and the loop is over for good.
                        Logger.Write(LogLevel.Warning, ex, @"Squirrel.Setup");
                    }
                },
                    TaskContinuationOptions.LongRunning)
                .Unwrap()
                .DebugWriteExceptions();

            return update;
        }

        /// <summary>
        /// Uses a separate instance that has no callbacks or event subscribers and never runs a
        /// loop. It blocks the caller until UpdateApp finishes and does not restart the
        /// application.
        /// </summary>
        public static void UpdateNow()
        {
            Logger.Write(LogLevel.Warning, @"Squirrel.UpdateNow forced.");

            if (!IsInstalled())
            {
                Logger.Write(LogLevel.Error, @"Squirrel: not found.");
                return;
            }

            var update = new SquirrelUpdate();
            DaldaVia.Common.TaskExtensions.RunSync(() => update.Manager.UpdateApp());
            // Dropping the manager releases its lock, so the background loop's manager can take it
            // on its next check.
            update.Manager = null;
        }


        /// <summary>
        /// Must only be called on an instance returned by Setup, because only Setup assigns Task.
        /// Wait also blocks through a check that is already running, since the Squirrel calls in it
        /// take no cancellation token.
        /// </summary>
        public void Shutdown()
        {
            Cancellation.Cancel();
            Task.Wait();
        }
        #endregion

        #region IDisposable
        private Boolean disposedValue;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Repeated calls do nothing, because disposedValue is tested first. Dispose does not
        /// cancel the loop, so Shutdown is still needed to stop it.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!disposedValue)
            {
                Manager = null;
                AppDomain.CurrentDomain.ProcessExit -= ProcessExit;
                disposedValue = true;
            }
        }
        #endregion

        #region Private
        #region Helpers
        /// <summary>
        /// Writes a cmd script next to the app folders that runs the binary inside the versioned
        /// folder. For version 3.2.1 it runs "pushd &lt;root&gt;\app-3.2.1 &amp;
        /// DaldaVia.ExecuteScript.exe %* &amp; popd". The Revision part is ignored.
        /// </summary>
        private static void SetupRedirect(String binaryName, Version version)
        {
            var appFolderName = $"app-{version.Major}.{version.Minor}.{version.Build}";
            var scriptPath = $"{Path.GetFileNameWithoutExtension( binaryName )}.cmd";
            // The parent of the entry assembly's folder is taken as the root that holds the
            // app-x.y.z folders. Both the script and the target folder are resolved from it.
            var currentLocation = Path.GetDirectoryName( Assembly.GetEntryAssembly().Location );
            var newExecutablePath = Path.Combine( currentLocation, "..", scriptPath );
            var newAppFolder = Path.GetFullPath( Path.Combine( currentLocation, "..", appFolderName ) );

            // %* forwards every argument. pushd makes the versioned folder the working directory
            // while the binary runs, and popd restores it. The script is overwritten on each
            // install and update, so it follows the newest version.
            var redirect = $"@echo off\r\npushd {newAppFolder} & {binaryName} %* & popd";

            // Replaces any existing script. An I/O failure throws to the calling hook.
            File.WriteAllText( newExecutablePath, redirect );
        }

        /// <summary>
        /// Entries are rewritten, never turned off. A disabled entry stays disabled, unless the
        /// flag is true, and the flag only affects the signal tracker key.
        /// </summary>
        private static void UpdateAutorun(Boolean forceSignalTrackerAutorun)
        {
            // Refresh the autorun entries that are enabled
            if (forceSignalTrackerAutorun || MagicKeyHelper.GetAutorunState( IdentifierHelper.SignalTrackerKey ))
            {
                MagicKeyHelper.EnableAutorun( IdentifierHelper.SignalTrackerKey, ProcessHelper.SignalTrackerCall );
            }
            if (MagicKeyHelper.GetAutorunState( IdentifierHelper.DaldaViaUIKey ))
            {
                MagicKeyHelper.EnableAutorun( IdentifierHelper.DaldaViaUIKey, ProcessHelper.DaldaViaCall );
            }
        }

        /// <summary>
        /// Loops every 2 seconds until no other DaldaVia.UI or SignalTracker.UI process exists.
        /// Only the current process is exempt. An exception ends the wait early and is only logged.
        /// </summary>
        private static void WaitForLegacyTermination()
        {
            var currentLocation = Path.GetDirectoryName( Assembly.GetEntryAssembly().Location );
            var appLocation = Path.GetFullPath( Path.Combine( currentLocation, ".." ) );
            // The current process is excluded by its ID, so the first-run instance never kills
            // itself.
            var myPid = Process.GetCurrentProcess().Id;
            var done = false;

            try
            {
                while (!done)
                {
                    var processes = Process.GetProcessesByName( "DaldaVia.UI" )
                        .Union( Process.GetProcessesByName( "DaldaVia.SignalTracker.UI" ) )
                        .Where( p => p.Id != myPid )
                        .ToList();

                    // Processes are looked up again on every pass, so one started during the wait
                    // is killed as well. The loop ends only when a lookup finds none.
                    done = processes.Count == 0;
                    if (!done)
                    {
                        try
                        {
                            // ForEach stops at the first Kill that throws. After a logged
                            // non-Win32 failure, the processes not yet killed are tried again
                            // after the 2-second sleep.
                            processes.ForEach( p => p.Kill() );
                        }
                        // A process that cannot be killed (another user's, or elevated) ends the
                        // wait through the outer catch.
                        catch (Exception ex) when (!(ex is Win32Exception))
                        {
                            Logger.Write( LogLevel.Warning, ex, @"Could not kill legacy processes." );
                        }
                        Thread.Sleep( 2000 );
                    }
                }
                Logger.Write( LogLevel.Info, @"Squirrel.WaitForLegacyTermination: done." );
            }
            catch (Exception ex)
            {
                Logger.Write( LogLevel.Warning, ex, @"Error while waiting for legacy processes to exit." );
            }
        }
        #endregion

        #region NativeMethods

        /// <summary>
        /// P/Invoke declarations for the Windows Restart Manager, used only by
        /// LegacyKillWithRestartManager.
        /// </summary>
        [SuppressMessage( "Microsoft.Interoperability", "CA1401:PInvokesShouldNotBeVisible" )]
        private class NativeMethods
        {
            public const int RmRebootReasonNone = 0;

            private NativeMethods()
            {
            }

            // Restart Manager
            [DllImport( "rstrtmgr.dll", CharSet = CharSet.Unicode )]
            public static extern int RmRegisterResources(UInt32 pSessionHandle, UInt32 nFiles, String[] rgsFilenames, UInt32 nApplications, [In] RM_UNIQUE_PROCESS[] rgApplications, UInt32 nServices, String[] rgsServiceNames);
            /// <summary>
            /// Gets a session handle for the random session key that the caller passes. It returns
            /// 0 on success.
            /// </summary>
            [DllImport( "rstrtmgr.dll", CharSet = CharSet.Auto )]
            public static extern int RmStartSession(out UInt32 pSessionHandle, Int32 dwSessionFlags, String strSessionKey);
            [DllImport( "rstrtmgr.dll" )]
            public static extern int RmEndSession(UInt32 pSessionHandle);
            /// <summary>
            /// The status callback can be null; the caller passes null and gets no progress
            /// reports.
            /// </summary>
            [DllImport( "rstrtmgr.dll", CharSet = CharSet.Unicode )]
            [return: MarshalAs( UnmanagedType.U4 )]
            public static extern int RmShutdown([MarshalAs( UnmanagedType.U4 )] Int32 dwSessionHandle, [MarshalAs( UnmanagedType.U4 )] RM_SHUTDOWN_TYPE lActionFlags, [MarshalAs( UnmanagedType.FunctionPtr )] RM_WRITE_STATUS_CALLBACK fnStatus);

            public delegate void RM_WRITE_STATUS_CALLBACK([MarshalAs( UnmanagedType.U4 )] Int32 nPercentComplete);
            [StructLayout( LayoutKind.Sequential )]
            public struct RM_UNIQUE_PROCESS
            {
                public Int32 dwProcessId;
                public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
            }

            [Flags]
            public enum RM_SHUTDOWN_TYPE : Int32
            {
                RmForceShutdown = 0x1,
                RmShutdownOnlyRegistered = 0x10
            }
        }
        #endregion

        /// <summary>
        /// Returns false only when no legacy install info is found. Otherwise it returns true, even
        /// if killing the processes or starting the uninstall failed. Restart Manager is tried
        /// first, and a failure there falls back to killing processes by folder.
        /// </summary>
        private static Boolean LegacyUninstall()
        {
            if (!MagicKeyHelper.GetLegacyInstallInfo(out var uninstallString, out var installLocation))
            {
                return false;
            }

            if (!LegacyKillWithRestartManager(installLocation))
            {
                LegacyKillWithForce(installLocation);
            }

            try
            {
                Logger.Write(LogLevel.Info, @"Removing legacy MSI installation.");

                var uninstall = new Process();
                uninstall.StartInfo.FileName = @"msiexec.exe";
                // The uninstall string must begin with "msiexec.exe", because that many characters
                // are cut off. "msiexec.exe /X{id}" becomes the arguments " /X{id} /qb
                // /norestart". A shorter string makes Substring throw, which the catch logs.
                uninstall.StartInfo.Arguments = $"{uninstallString.Substring(uninstall.StartInfo.FileName.Length)} /qb /norestart";
                uninstall.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Start does not wait for msiexec, so the uninstall is still running when this
                // method returns. The next log line only means the uninstall was launched.
                uninstall.Start();

                Logger.Write(LogLevel.Info, @"Removed legacy MSI installation.");
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, @"Failed removing legacy MSI installation.");
            }

            return true;
        }

        private static void LegacyKillWithForce(String installLocation)
        {
            try
            {
                Logger.Write(LogLevel.Info, @"Terminating legacy processes with force.");

                // Trimming the trailing backslash and normalizing makes "C:\X\" compare equal to
                // the folder name that IsInFolder builds for "C:\X\app.exe". The compare is an
                // exact string match.
                installLocation = Path.GetFullPath(installLocation.TrimEnd('\\'));

                var processes = Process.GetProcessesByName("DaldaVia.UI")
                    .Union(Process.GetProcessesByName("DaldaVia.SignalTracker.UI"))
                    .Where(p => IsInFolder(p, installLocation))
                    .ToList();

                Logger.Write(LogLevel.Warning, @"Terminating {0} processes in {1}.", processes.Count(), installLocation);
                // The first Kill that throws stops the rest, and the outer catch logs it.
                processes.ForEach(p => p.Kill());

                Logger.Write(LogLevel.Info, @"Terminating legacy processes with force - done.");
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, @"Error while terminating legacy processes with force.");
            }
        }

        /// <summary>
        /// Returns true only when every Restart Manager step returns 0. The session is ended only
        /// if it was started, so a failed start never ends an invalid handle.
        /// </summary>
        private static Boolean LegacyKillWithRestartManager(String installLocation)
        {
            // The handle is only valid after RmStartSession succeeds, and sessionStarted records
            // that for the finally block.
            UInt32 handle = 0;
            Int32 error = -1;
            var sessionStarted = false;

            try
            {
                Logger.Write(LogLevel.Info, @"Terminating legacy processes via restart manager.");

                var sessionKey = Guid.NewGuid().ToString();
                error = NativeMethods.RmStartSession(out handle, 0, sessionKey);
                if (error != 0)
                {
                    Logger.Write(LogLevel.Error, @"Failed terminating legacy processes via restart manager: RmStartSession failed: {0}", error);
                    return false;
                }
                sessionStarted = true;

                // Registers the two executables of the legacy folder. Restart Manager then targets
                // the processes that hold these files.
                var filesToRelease = new[] { Path.Combine(installLocation, "DaldaVia.UI.exe"), Path.Combine(installLocation, "DaldaVia.SignalTracker.UI.exe") };
                error = NativeMethods.RmRegisterResources(handle, (UInt32)filesToRelease.Length, filesToRelease, 0, null, 0, null);
                if (error != 0)
                {
                    Logger.Write(LogLevel.Error, @"Failed terminating legacy processes via restart manager: Could not register resources: {0}", error);
                    return false;
                }

                // The handle is cast to match the Int32 parameter. RmForceShutdown asks Restart
                // Manager to force the registered applications to close.
                error = NativeMethods.RmShutdown((Int32)handle, NativeMethods.RM_SHUTDOWN_TYPE.RmForceShutdown, null);
                if (error != 0)
                {
                    Logger.Write(LogLevel.Error, @"Failed terminating legacy processes via restart manager: Could not shutdown: {0}", error);
                    return false;
                }

                Logger.Write(LogLevel.Info, @"Terminated legacy processes via restart manager.");
                return true;
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, @"Failed terminating legacy processes via restart manager.");
            }
            finally
            {
                try
                {
                    if (sessionStarted)
                    {
                        NativeMethods.RmEndSession(handle);
                    }
                }
                catch { }
            }

            // Reached only after the catch. Every failure that returns normally has already
            // returned false above.
            return false;
        }

        /// <summary>
        /// Logs the exception with no message, at Warning by default. BuildUri passes Info, so a
        /// query value that cannot be read is logged quietly and left out.
        /// </summary>
        private static void Try(Action work, LogLevel logLevel = LogLevel.Warning)
        {
            try
            {
                work();
            }
            catch (Exception ex)
            {
                Logger.Write(logLevel, ex, null);
            }
        }

        private static Boolean IsInFolder(Process p, String folder)
        {
            try
            {
                // A process whose main module cannot be read throws here and counts as outside the
                // folder, so it is not killed.
                return p.MainModule != null && Path.GetFullPath(Path.GetDirectoryName(p.MainModule.FileName)) == folder;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Disposes the manager at process exit so its lock is released even when Dispose is never
        /// called.
        /// </summary>
        private void ProcessExit(Object sender, EventArgs e)
        {
            Manager = null;
        }
        #endregion

        #region Squirrel
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
        private async Task Check()
        {
            try
            {
                var ignoreDeltaUpdates = false;

                try
                {
                    await Check(ignoreDeltaUpdates);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Warning, ex, @"Squirrel.Check");
                    ignoreDeltaUpdates = true;
                }

                if (ignoreDeltaUpdates)
                {
                    await Check(ignoreDeltaUpdates);
                }
            }
            finally
            {
                Manager = null;//<-- this releases the lock so another instance can do updates
            }
        }

        private async Task Check(Boolean ignoreDeltaUpdates)
        {
            // Checking before each attempt lets Shutdown prevent the fallback retry as well.
            if (Cancellation.Token.IsCancellationRequested)
            {
                return;
            }

            Logger.Write(ignoreDeltaUpdates ? LogLevel.Warning : LogLevel.Debug, @"Squirrel.CheckForUpdate {0}", ignoreDeltaUpdates ? "without deltas" : String.Empty);

            // The first query has no progress callback and only decides whether anything is
            // offered.
            var updateInfo = await Manager.CheckForUpdate(ignoreDeltaUpdates);
            if (updateInfo.ReleasesToApply.Any())
            {
                // On the fallback attempt, update is already true, so the releases are installed
                // without asking OnUpdateAvailable.
                var update = ignoreDeltaUpdates;
                if (!update)
                {
                    update = await OnUpdateAvailable(updateInfo, this);
                }

                if (update)
                {
                    Action<Int32> progress = i => OnProgress?.Invoke(this, i);
                    OnCurrentStep?.Invoke(this, Resources.UpdateProgress_CheckForUpdate);
                    // Queries again with progress reporting. The new result replaces the first
                    // one, so the downloaded releases are those current after the prompt.
                    updateInfo = await Manager.CheckForUpdate(ignoreDeltaUpdates, progress);

                    Logger.Write(LogLevel.Info, @"Squirrel.DownloadReleases: {0}", String.Join(", ", updateInfo.ReleasesToApply.Select( r => r.Version.ToString() )));
                    OnCurrentStep?.Invoke(this, Resources.UpdateProgress_DownloadReleases);
                    await Manager.DownloadReleases(updateInfo.ReleasesToApply, progress);

                    // With no installed version, "0" is logged as the starting point.
                    var oldVersion = updateInfo.CurrentlyInstalledVersion == null ? "0" : updateInfo.CurrentlyInstalledVersion.Version.ToString();
                    Logger.Write(LogLevel.Info, @"Squirrel.ApplyReleases: from {0} to {1}", oldVersion, updateInfo.FutureReleaseEntry.Version );
                    // The Windows shutdown block reason needs the main window handle.
                    // Dispatcher.Invoke gets it on the UI thread and blocks this thread until the
                    // call returns. This requires Application.Current and its MainWindow to exist.
                    w.Application.Current.Dispatcher.Invoke(() => ApplicationHelper.ShutdownBlockReasonCreate(new i.WindowInteropHelper(w.Application.Current.MainWindow).Handle, "DaldaVia Update"));
                    try
                    {
                        OnCurrentStep?.Invoke(this, Resources.UpdateProgress_ApplyReleases);
                        var id = await Manager.ApplyReleases(updateInfo, progress);
                        Logger.Write(LogLevel.Debug, @"Squirrel.ApplyReleases.Result: {0}", id);
                    }
                    finally
                    {
                        // Runs even when ApplyReleases throws, so shutdown is never left blocked
                        // after a failed apply.
                        w.Application.Current.Dispatcher.Invoke(() => ApplicationHelper.ShutdownBlockReasonDestroy(new i.WindowInteropHelper(w.Application.Current.MainWindow).Handle));
                    }
                    Logger.Write(LogLevel.Info, @"Squirrel.Done");

                    // When the callback returns false, the applied release stays installed and the
                    // running process goes on unchanged.
                    if (await OnRestartPending())
                    {
                        ProcessHelper.RestartWithCompanions();
                    }
                }
                else
                {
                    Logger.Write(LogLevel.Debug, @"Squirrel: Declined to update to {0}.", updateInfo.FutureReleaseEntry.Version);
                }
            }
            else
            {
                Logger.Write(LogLevel.Debug, @"Squirrel: No new releases available.");
            }
            // Logged on every path that passed the cancellation check.
            Logger.Write(LogLevel.Debug, @"Squirrel.Done");
        }

        /// <summary>
        /// Keeps any query already present in the configured update URL and adds keys to it. For a
        /// base URL with "?ch=a" in a 64-bit process on a 64-bit OS, the result ends with
        /// "ch=a&amp;x64p=1&amp;x64os=1&amp;fxv=…". Each value is set inside Try, so a value that
        /// cannot be read leaves out only its key.
        /// </summary>
        private String BuildUri()
        {
            var uri = new UriBuilder(ConfigurationManager.AppSettings["Squirrel:UpdateUrl"]);
            var query = uri.Uri.ParseQueryString();
            Try(() => query["x64p"] = Environment.Is64BitProcess ? "1" : "0", LogLevel.Info);
            Try(() => query["x64os"] = Environment.Is64BitOperatingSystem ? "1" : "0", LogLevel.Info);
            Try(() => query["fxv"] = Environment.Version.ToString(), LogLevel.Info);
            Try(() => query["tcv"] = typeof(SquirrelUpdate).Assembly.GetName().Version.ToString(), LogLevel.Info);
            Try(() => query["osv"] = Environment.OSVersion.Version.ToString(), LogLevel.Info);
            // The two settings keys are added only when the application and its settings exist.
            // Otherwise the URL carries the environment and version keys alone.
            if (DaldaViaApplication.Current != null
                && DaldaViaApplication.Current.ApplicationSettings != null)
            {
                Try(() => query["tcu"] = DaldaViaApplication.Current.ApplicationSettings.ServiceUser, LogLevel.Info);
                Try(() => query["did"] = DaldaViaApplication.Current.ApplicationSettings.DeviceId.ToString(), LogLevel.Info);
            }
            // The parsed query collection's ToString encodes the values again, so ServiceUser can
            // hold characters that are reserved in URLs.
            uri.Query = query.ToString();
            return uri.ToString();
        }
        #endregion

        /// <summary>
        /// Forwards Squirrel's Splat log messages to the application Logger. Level always reports
        /// Info, and attempts to set it are ignored.
        /// </summary>
        private class UpdateLogger : Splat.ILogger
        {
            public Splat.LogLevel Level
            {
                get { return Splat.LogLevel.Info; }
                set { }
            }

            public void Write([Localizable(false)] String message, Splat.LogLevel logLevel)
            {
                LogLevel level;
                // Splat's Warn becomes Warning. Any level not listed falls back to Debug.
                switch (logLevel)
                {
                    case Splat.LogLevel.Debug:
                        level = LogLevel.Debug;
                        break;
                    case Splat.LogLevel.Error:
                        level = LogLevel.Error;
                        break;
                    case Splat.LogLevel.Fatal:
                        level = LogLevel.Fatal;
                        break;
                    case Splat.LogLevel.Info:
                        level = LogLevel.Info;
                        break;
                    case Splat.LogLevel.Warn:
                        level = LogLevel.Warning;
                        break;
                    default:
                        level = LogLevel.Debug;
                        break;
                }
                // The message goes in as a format argument, so braces inside Squirrel's text are
                // never read as format items.
                Logger.Write(level, "Squirrel.Internal: {0}", message);
            }
        }
    }
}
