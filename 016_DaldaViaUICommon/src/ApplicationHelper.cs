/*
 * Startup and shutdown helpers for the desktop client. HandleMaintenanceOperations checks the
 * runtime first, then handles the reset, log-email and database check/repair command-line options
 * in turn, and returns true when one of them handled the run. The other members call Win32
 * shutdown-block and app-ID functions through NativeMethods, test whether a path lies on a fixed
 * local drive, and turn on JIT startup profiling. Both shutdown-block wrappers read the lazily
 * cached IsShutdownAPIAvailable result, so once a probe succeeds the export is not looked up
 * again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Shell;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using DaldaVia.Common;

namespace DaldaVia.UI.Common
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// P/Invoke declarations; in this class GetModuleHandle and GetProcAddress are used only to
        /// check whether user32 exports ShutdownBlockReasonCreate before the two shutdown-block
        /// functions are called.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern bool ShutdownBlockReasonCreate(IntPtr hWnd, [MarshalAs(UnmanagedType.LPWStr)] string pwszReason);

            [DllImport("user32.dll")]
            public static extern bool ShutdownBlockReasonDestroy(IntPtr hWnd);

            [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
            public static extern UIntPtr GetProcAddress(IntPtr hModule, String procName);

            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr GetModuleHandle(string lpModuleName);

            [DllImport("shell32.dll", SetLastError = true)]
            public static extern void SetCurrentProcessExplicitAppUserModelID([MarshalAs(UnmanagedType.LPWStr)] string AppID);
        }

        #region Shutdown API availability

        /// <summary>
        /// Null until the first successful probe, then holds its result for the rest of the
        /// process.
        /// </summary>
        private static bool? isShutdownAPIAvailable;
        public static bool IsShutdownAPIAvailable
        {
            get
            {
                // An exception during the probe returns false without caching anything, so the
                // next read probes again.
                try
                {
                    if (!isShutdownAPIAvailable.HasValue)
                    {
                        // GetModuleHandle does not load the module; a zero handle means user32 is
                        // not loaded in this process, and the API is treated as missing.
                        var handle = NativeMethods.GetModuleHandle("user32.dll");

                        if (handle == IntPtr.Zero)
                            isShutdownAPIAvailable = false;
                        else
                            isShutdownAPIAvailable = (NativeMethods.GetProcAddress(handle, "ShutdownBlockReasonCreate") != UIntPtr.Zero);
                    }

                    return isShutdownAPIAvailable.Value;
                }
                catch
                {
                    return false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Optional callback for the email-logs option; when it is null that option does nothing,
        /// but the run still counts as handled.
        /// </summary>
        public static Action SendLogEmail { get; set; }

        /// <summary>
        /// Used to handle commands from command line like check database etc.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static Boolean HandleMaintenanceOperations(CommandLineOptions options)
        {
            // The runtime check comes first: an unsupported runtime shows an alert and returns
            // true before any option is looked at.
            String version;
            if (!ApplicationHelper.IsValidDotNetVersion(out version))
            {
                Logger.Write(LogLevel.Warning, "Invalid runtime version detected: {0}", version);

                RadWindow.Alert(new DialogParameters
                {
                    Header = Properties.Resources.OutdatedRuntime_Header,
                    Content = string.Format(Properties.Resources.OutdatedRuntime_Message, version),
                    DialogStartupLocation = WindowStartupLocation.CenterScreen
                });
                return true;
            }

            if (options.ResetConfiguration)
            {
                Boolean resetConfigurationPassed = false;
                // The flag is read right after Confirm returns, so the reset runs only if the
                // Closed callback has set it by then; a false or null dialog result leaves it
                // false, and processing falls through to the later options.
                RadWindow.Confirm(new DialogParameters
                {
                    Header = Properties.Resources.ResetConfiguration_Header,
                    Content = Properties.Resources.ResetConfiguration_Message,
                    DialogStartupLocation = WindowStartupLocation.CenterScreen,
                    Closed = (sender, e) => { resetConfigurationPassed = (e.DialogResult.HasValue && e.DialogResult.Value); }
                });

                if (resetConfigurationPassed)
                {
                    Logger.Write(LogLevel.Info, () => !String.IsNullOrWhiteSpace(IdentifierHelper.ConfigurationName)
                        ? String.Format("Resetting configuration '{0}'.", IdentifierHelper.ConfigurationName)
                        : "Resetting configuration.");

                    // One timestamp in yyyy-MM-dd-HH-mm-ss form is shared by all three renames so
                    // the moved items can be matched up; for example, database file D becomes
                    // D.<timestamp>.removed.
                    String timestamp = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
                    if (File.Exists(IdentifierHelper.ConfigurationFileName))
                    {
                        var configBackupPath = String.Format("{0}.{1}.removed", IdentifierHelper.ConfigurationFileName, timestamp);
                        // Files are renamed rather than deleted, and a missing file is skipped.
                        File.Move(IdentifierHelper.ConfigurationFileName, configBackupPath);
                    }
                    if (File.Exists(IdentifierHelper.DatabaseFileName))
                    {
                        var databaseBackupPath = String.Format("{0}.{1}.removed", IdentifierHelper.DatabaseFileName, timestamp);
                        File.Move(IdentifierHelper.DatabaseFileName, databaseBackupPath);
                    }

                    // The blob folder path is derived from the database file name alone, so it is
                    // still found after that file has been moved.
                    var blobRootDir = IdentifierHelper.CreateBlobDirectoryFromDatabaseLocation(IdentifierHelper.DatabaseFileName);
                    if (Directory.Exists(blobRootDir))
                    {
                        var blobBackupPath = String.Format("{0}.{1}.removed", blobRootDir, timestamp);
                        Directory.Move(blobRootDir, blobBackupPath);
                    }

                    DaldaViaApplication.Current.ApplicationSettings = null;

                    // Embedded quotes are backslash-escaped so the name stays one quoted argument,
                    // and null becomes an empty name; for example, name Q"1 is passed as -c "Q\"1"
                    // followed by --wait-for-pid and this process's id.
                    var configurationName = (IdentifierHelper.ConfigurationName ?? String.Empty).Replace("\"", "\\\"");
                    var args = String.Format("-c \"{0}\" --wait-for-pid {1}", configurationName, Process.GetCurrentProcess().Id);
                    ProcessHelper.StartProcess("DaldaVia.UI.exe", args);

                    // True tells the caller that maintenance handled this run.
                    return true;
                }
            }

            // Email-logs returns true whether or not a callback is set.
            if(options.EmailLogs)
            {
                if (SendLogEmail != null)
                {
                    SendLogEmail();
                }
                return true;
            }

            // The database check/repair options decide the result only when no earlier option
            // handled the run.
            return ApplicationHelper.HandleDatabaseMaintenance(options);
        }

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/hh925568.aspx
        /// </summary>
        /// <param name="detectedVersion"></param>
        /// <returns></returns>
        public static Boolean IsValidDotNetVersion(out string detectedVersion)
        {
            detectedVersion = null;
       
            // Any runtime other than exactly 4.0.30319.0 is judged by Environment.Version alone:
            // on a 64-bit OS it must be at least 4.0.30319.336 (4.0.30319.42000 passes), and on a
            // 32-bit OS it always passes.
            if (Environment.Version != new System.Version("4.0.30319.0"))
            {
                detectedVersion = Environment.Version.ToString();
                
                if (Environment.Is64BitOperatingSystem)
                {
                    // https://support.microsoft.com/kb/3146716
                    return (Environment.Version >= new System.Version("4.0.30319.336"));
                }
                
                return true;
            }

            // For exactly 4.0.30319.0 the release number is read from the 32-bit HKLM registry
            // view; a missing key, a missing Release value (converted to 0) or a value below
            // 378389 falls through to false.
            try
            {
                using(var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                    .OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
                {
                    if(ndpKey != null)
                    {
                        // Thresholds are tested from highest to lowest so the first match gives
                        // the most specific label; for example, 378700 fails 379893 but passes
                        // 378675 and reports "4.5.1 or later".
                        int releaseKey = Convert.ToInt32(ndpKey.GetValue("Release"));

                        if (releaseKey >= 379893)
                        {
                            detectedVersion = "4.5.2 or later";
                            return true;
                        }
                        else if (releaseKey >= 378675)
                        {
                            detectedVersion = "4.5.1 or later";
                            return true;
                        }
                        else if (releaseKey >= 378389)
                        {
                            detectedVersion = "4.5 or later";
                            return true;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Registry errors are logged and treated as an unsupported runtime.
                Logger.Write(LogLevel.Warning, ex, "Could not check for valid .NET version.");
            }
            
            detectedVersion = "No 4.0, 4.5 or later";
            return false;
        }

        public static Boolean HandleDatabaseMaintenance(CommandLineOptions options)
        {
            // A check alone passes a null repair option; a repair uses the given option, or
            // RecoverAllPossibleRows when none is given.
            if (options.CheckDatabase || options.RepairDatabase)
            {
                try
                {
                    System.Data.SqlServerCe.RepairOption? repairOption = null;
                    if (options.RepairDatabase)
                    {
                        if(string.IsNullOrEmpty(options.RepairOption))
                        {
                            repairOption = System.Data.SqlServerCe.RepairOption.RecoverAllPossibleRows;
                        }
                        else
                        {
                            try
                            {
                                // Enum.Parse is case-sensitive here and also accepts a numeric
                                // string; an unknown name is logged and rethrown to the outer
                                // handler, which logs it again and skips the maintenance call.
                                repairOption = (System.Data.SqlServerCe.RepairOption)Enum.Parse(typeof(System.Data.SqlServerCe.RepairOption), options.RepairOption);
                            }
                            catch(Exception)
                            {
                                Logger.Write(LogLevel.Error, "Invalid repair option: {0}", options.RepairOption);
                                throw;
                            }
                        }
                    }

                    // The connection string and account id come from the current application
                    // settings; any exception from this call is logged below and not rethrown.
                    Data.Database.SqlCompactDbClient.HandleDatabaseMaintenance(DaldaViaApplication.Current.ApplicationSettings.ClientConnectionString, DaldaViaApplication.Current.ApplicationSettings.UserAccountId, repairOption);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex, "Error during database maintenance operation.");
                }
            }

            // The result shows only whether a database option was requested, not whether the
            // operation succeeded.
            return options.RepairDatabase || options.CheckDatabase;
        }

        /// <summary>
        /// Determine whether a path is valid for creating the local db at the chosen path. The db must be at a local
        /// drive and not be on a network directory. This is a old limitation of SQLCE databases that won't allow
        /// network locations.
        /// </summary>
        /// <param name="path">The path to the chosen database.</param>
        /// <returns>true if the chosen folder is local drive. Otherwise false.</returns>
        public static Boolean IsValidPath(string path)
        {
            // Any exception, such as a relative path rejected by Uri or a root with no matching
            // drive, yields false.
            try
            {
                // check if unc path
                var uri = new Uri(path);
                // A UNC path such as \\server\share is rejected before any drive lookup.
                if (uri.IsUnc)
                    return false;

                // check if local path
                var info = new DirectoryInfo(path);
                // The path root (C:\ for C:\Data\db) is matched case-insensitively against the
                // drive names; Single throws when no drive matches, and the catch turns that into
                // false.
                var di = DriveInfo.GetDrives().Where(d => string.Compare(info.Root.FullName, d.Name,
                            StringComparison.OrdinalIgnoreCase) == 0).Single();

                // Only fixed drives pass; removable, network, optical and RAM drives all return
                // false.
                return di.DriveType == DriveType.Fixed;
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Verbose, ex, "IsValidPath encountered exception.");
                return false;
            }
        }

		/// <summary>
		/// Hides the native Windows shut down dialog if the application is still running.
		/// </summary>
		/// <param name="hwnd">Window handle of the top level window.</param>
		/// <returns>Ok of the underlying shutdown API call succeeded or if the API is not available. False if the shutdown API call failed.</returns>
		public static bool ShutdownBlockReasonCreate(IntPtr hwnd, string pwszReason)
        {
            // With no API, true is returned so callers carry on as if the block were set; an
            // exception from the native call returns false.
            if (!IsShutdownAPIAvailable)
                return true;

            try
            {
                return NativeMethods.ShutdownBlockReasonCreate(hwnd, pwszReason);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the block on shutdown if set. Will ignore if not block is set.
        /// </summary>
        /// <param name="hwnd">Window handle of the top level window.</param>
        /// <returns>Ok of the underlying shutdown API call succeeded or if the API is not available. False if the shutdown API call failed.</returns>
        public static bool ShutdownBlockReasonDestroy(IntPtr hwnd)
        {
            // Same contract as ShutdownBlockReasonCreate: true without the API, false on an
            // exception.
            if (!IsShutdownAPIAvailable)
                return true;

            try
            {
                return NativeMethods.ShutdownBlockReasonDestroy(hwnd);
            }
            catch
            {
                return false;
            }
        }

        public static void SetAppUserModelId(string id)
        {
            try
            {
                // Any exception from the native call is swallowed, and the method returns
                // normally.
                NativeMethods.SetCurrentProcessExplicitAppUserModelID(id);
            }
            catch
            {
                // ignore
            }
        }

        public static void EnableStartupOptimizations()
        { 
            // A MagicKeyHelper flag turns startup profiling off entirely.
            if(MagicKeyHelper.DisableStartupOptimization)
            {
                return;
            }
            
            // Profiles are kept in a PerformanceProfiles folder under the application data path,
            // which is created on first use.
            var targetFolder = Path.Combine(IdentifierHelper.DaldaViaApplicationDataPath, "PerformanceProfiles");

            if (!Directory.Exists(targetFolder))
            {
                Directory.CreateDirectory(targetFolder);
            }

            // For example, an Executable value of App gives App.Startup.Profile.
            var profileName = $"{IdentifierHelper.Executable}.Startup.Profile";

            // SetProfileRoot must come before StartProfile, because StartProfile does nothing
            // while no profile root is set.
            System.Runtime.ProfileOptimization.SetProfileRoot(targetFolder);
            System.Runtime.ProfileOptimization.StartProfile(profileName);
        }
    }
}
