namespace DaldaVia.UI.Common
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.ServiceModel;
    using System.Windows;
    using DaldaVia.Common;
    using DaldaVia.UI.Common.Interfaces;
    using DaldaVia.UI.Common.WCF;

    /// <summary>
    /// Process helper functions for looking up companion processes and launching them if necessary.
    /// </summary>
    public static class ProcessHelper
    {
        /// <summary>
        /// Gets the signal tracker binary file name.
        /// </summary>
        public static string SignalTrackerBinaryName => "DaldaVia.SignalTracker.UI.exe";

        /// <summary>
        /// Gets the daldavia ui binary file name.
        /// </summary>
        public static string DaldaViaUIBinaryName => "DaldaVia.UI.exe";


        /// <summary>
        /// Gets the signal tracker call.
        /// </summary>
        public static string SignalTrackerCall
        {
            // Looks next to this assembly, or in a Squirrel install in the parent folder, the one
            // holding Update.exe. Returns a quoted command line, or null when the binary is
            // missing, so callers must check.
            get
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (IsSquirrelManaged())
                {
                    path = Path.GetDirectoryName(path);
                }

                string binaryPath = Path.Combine(path, ProcessHelper.SignalTrackerBinaryName);
                if (File.Exists(binaryPath))
                {
                    // -c is added only when a configuration name is set.
                    if (string.IsNullOrEmpty(IdentifierHelper.ConfigurationName))
                    {
                        return string.Format("\"{0}\"", binaryPath);
                    }

                    return string.Format("\"{0}\" -c \"{1}\"", binaryPath, IdentifierHelper.ConfigurationName);
                }
                else
                {
                    Logger.Write(LogLevel.Warning, "Could not find signal tracker binary at {0}.", binaryPath);
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the daldavia call.
        /// </summary>
        public static string DaldaViaCall
        {
            // Same lookup as SignalTrackerCall, but the command line always ends with -s.
            get
            {
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (IsSquirrelManaged())
                {
                    path = Path.GetDirectoryName(path);
                }

                string binaryPath = Path.Combine(path, ProcessHelper.DaldaViaUIBinaryName);
                if (File.Exists(binaryPath))
                {
                    if (string.IsNullOrEmpty(IdentifierHelper.ConfigurationName))
                    {
                        return string.Format("\"{0}\" -s", binaryPath);
                    }

                    return string.Format("\"{0}\" -c \"{1}\" -s", binaryPath, IdentifierHelper.ConfigurationName);
                }
                else
                {
                    Logger.Write(LogLevel.Warning, "Could not find daldavia ui binary at {0}.", binaryPath);
                    return null;
                }
            }
        }

        /// <summary>
        /// Starts a process by binary name and arguments given.
        /// </summary>
        /// <param name="binaryName">The binary file name.</param>
        /// <param name="arguments">The arguments.</param>
        /// <returns>The started process.</returns>
        public static Process StartProcess(string binaryName, string arguments)
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (IsSquirrelManaged())
            {
                path = Path.GetDirectoryName(path);
            }

            // binaryName is combined with the install folder. A rooted name would replace the
            // folder entirely.
            string binaryPath = Path.Combine(path, binaryName);

            if (File.Exists(binaryPath))
            {
                // Without arguments, a start failure propagates to the caller. With arguments, it
                // is logged and null is returned. A missing file also gives null.
                if (string.IsNullOrEmpty(arguments))
                {
                    return Process.Start(binaryPath);
                }

                try
                {
                    return Process.Start(binaryPath, arguments);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex, "Could not start executable {0} with arguments {1}.", binaryPath, arguments);
                }
            }
            else
            {
                Logger.Write(LogLevel.Error, "Could not find executable, check installation. path: {0}", binaryPath);
                return null;
            }

            return null;
        }

        /// <summary>
        /// Starts the signal tracker process with hidden or only running in the tray icon.
        /// </summary>
        /// <returns>The signal tracker process.</returns>
        public static Process StartSignalTrackerProcess()
        {
            // An already running tracker, found over its named pipe, is returned instead of
            // starting a second one.
            Process existingSignalTracker = GetApplicationProcess("SignalTracker");
            if (existingSignalTracker != null)
            {
                return existingSignalTracker;
            }

            return ProcessHelper.StartProcess(ProcessHelper.SignalTrackerBinaryName, string.Format("-c \"{0}\"", IdentifierHelper.ConfigurationName));
        }

        /// <summary>
        /// Starts the signal tracker configuration.
        /// </summary>
        /// <remarks>The configuration process will be worked with in its own module in order not to interfere with dependency injection.</remarks>
        public static void StartSignalTrackerConfiguration()
        {
            // Nothing happens if the UI is already running. The configuration module is started
            // only in a new UI process.
            if (IsApplicationAvailable("UI"))
            {
                return;
            }

            ProcessHelper.StartProcess("DaldaVia.UI.exe", string.Format("-m DaldaVia.UI.Modules.SignalTracker.SignalTrackerModule -c \"{0}\"", IdentifierHelper.ConfigurationName));
        }

        public static void StartUI()
        {
            // Same single-instance check as StartSignalTrackerConfiguration.
            if (IsApplicationAvailable("UI"))
            {
                return;
            }

            ProcessHelper.StartProcess("DaldaVia.UI.exe", $"-c \"{IdentifierHelper.ConfigurationName}\"");
        }

        /// <summary>
        /// Gets the application process.
        /// </summary>
        /// <param name="applicationName">The application's name.</param>
        /// <returns>The application process.</returns>
        public static Process GetApplicationProcess(string applicationName)
        {
            int processId = 0;
            string version = string.Empty;
            try
            {
                // Asks the running application over a named pipe for its process ID and version.
                WCFHelper.Using(
                    new ChannelFactory<IProcessInformation>(
                        new NetNamedPipeBinding(),
                        new EndpointAddress(IdentifierHelper.CreatePipeName(string.Format("{0}.ProcessInformation", applicationName), true))),
                    client =>
                    {
                        processId = client.GetId();
                        version = client.GetVersion();
                    });
            }
            catch (Exception)
            {
                // Any failure, including no listener, counts as not running.
                return null;
            }

            string currentVersion = typeof(ProcessHelper).Assembly.GetName().Version.ToString();
            // A version mismatch is only logged, and the process is still returned.
            if (version != currentVersion)
            {
                Logger.Write(LogLevel.Warning, "Application process mismatch for {0}: {1} vs {2} ({3})", applicationName, currentVersion, version, IdentifierHelper.ConfigurationName);
            }
            // The caller owns the returned Process and should dispose it.
            try
            {
                return Process.GetProcessById(processId);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Determines whether application is available.
        /// </summary>
        /// <param name="applicationName">The application's name.</param>
        /// <returns>See: Determines whether application is available..</returns>
        public static bool IsApplicationAvailable(string applicationName)
        {
            using (Process existingApplication = ProcessHelper.GetApplicationProcess(applicationName))
            {
                return existingApplication != null;
            }
        }

        /// <summary>
        /// Restarts the application while also restarting the companion process if existent.
        /// </summary>
        public static void RestartWithCompanions()
        {
            // The companion is picked from our own file name: the tracker restarts the UI, and
            // anything else restarts the tracker.
            string ourBinary = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            string companionBinary = "SignalTracker";
            if (ourBinary == ProcessHelper.SignalTrackerBinaryName)
            {
                companionBinary = "UI";
            }

            ////  First try to shut down our companion...
            try
            {
                // The companion is asked to restart while we are still running. Any failure is
                // logged, and our own restart goes ahead regardless.
                WCFHelper.Using(
                    new ChannelFactory<IProcessInformation>(
                        new NetNamedPipeBinding(),
                        new EndpointAddress(IdentifierHelper.CreatePipeName(string.Format("{0}.ProcessInformation", companionBinary), true))),
                    client =>
                    {
                        client.Restart();
                    });
            }
            catch (EndpointNotFoundException)
            {
                ////Nothing we can do here...
                Logger.Write(LogLevel.Verbose, "Could not find companion process to restart.");
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, "Could not restart companion process.");
            }

            ////  ...and finally restart ourselves.
            ProcessHelper.Restart();
        }

        /// <summary>
        /// Restarts the application and waits for the current process to be closed and then starts another one.
        /// </summary>
        public static void Restart()
        {
            Process thisProcess = System.Diagnostics.Process.GetCurrentProcess();
            string executable = Path.GetFileName(thisProcess.MainModule.FileName);
            int pid = thisProcess.Id;

            Logger.Write(LogLevel.Info, "Restarting {0} while waiting for {1}.", executable, pid);
            // The new instance starts before this one exits and receives our PID through
            // --wait-for-pid. Only the file name is passed, so StartProcess resolves it against
            // the install folder again.
            ProcessHelper.StartProcess(executable, string.Format("-c \"{0}\" --wait-for-pid \"{1}\"", IdentifierHelper.ConfigurationName, pid));

            ////  Make application close cleanly.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Posted to the dispatcher, so shutdown runs after the current call returns. This
                // requires a running WPF Application.
                Application.Current.ShutdownClean();
            }));
        }

        /// <summary>
        /// Check if we're running a Squirrel managed installation.
        /// Helps to choose executable.
        /// </summary>
        /// <returns>bool, true if Squirrel managed</returns>
        public static bool IsSquirrelManaged()
        {
            try
            {
                // Both the update URL setting and Update.exe one folder above the entry assembly
                // are required. Any exception is logged and treated as not managed. This check
                // runs on every path lookup.
                if (string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["Squirrel:UpdateUrl"]))
                {
                    return false;
                }

                string updateExePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "..", "Update.exe");
                return File.Exists(updateExePath);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
            }

            return false;
        }
    }
}
