/*
 * Reads on/off switches, per-user autorun entries and facts about installed software from the
 * Windows registry. Each property access reads the switches again through IsSet, so a change in
 * the registry shows at the next read without a restart. Autorun entries live under the current
 * user's Run key and are named by the caller's key. Enabling an entry creates the Run key when it
 * is missing and logs failures through Logger. Disabling an entry does nothing when the key or the
 * value is absent. The install checks only open machine-wide keys for reading.
 */
using System;
using System.Reflection;
using Microsoft.Win32;

namespace DaldaVia.Common
{
    /// <summary>
    /// Switches set by hand in the registry (DWORD values under HKEY_CURRENT_USER\Software\Example
    /// Vendor\DaldaVia, 1 = on), the autorun entries of the programs and facts about software
    /// installed on the machine.
    /// </summary>
    public static class MagicKeyHelper
    {
        /// <summary>
        /// This path is relative to HKEY_CURRENT_USER, and only IsSet reads it.
        /// </summary>
        private const string MagicKeyPath = @"Software\Example Vendor\DaldaVia";
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// The native view is searched first, then the 32-bit view, because a 32-bit installer on
        /// 64-bit Windows registers under WOW6432Node.
        /// </summary>
        private static readonly string[] UninstallKeyPaths =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
        };

        public static bool HasRelaxedAzureSSLValidation
        {
            get { return IsSet("HasRelaxedAzureSSLValidation"); }
        }

        public static bool ServerContextOnly
        {
            get { return IsSet("ServerContextOnly"); }
        }

        public static bool DisableStartupOptimization
        {
            get { return IsSet("DisableStartupOptimization"); }
        }

        public static bool SkipSignalSynchronization
        {
            get { return IsSet("SkipSignalSynchronization"); }
        }

        /// <summary>
        /// This is true when a value with that name exists under Run, whatever its content, and
        /// false when the Run key itself is missing.
        /// </summary>
        public static bool GetAutorunState(string key)
        {
            using (var run = Registry.CurrentUser.OpenSubKey(RunKeyPath))
            {
                return run != null && run.GetValue(key) != null;
            }
        }

        /// <summary>
        /// Starts <paramref name="commandLine"/> at login; false when the entry could not be written.
        /// </summary>
        public static bool EnableAutorun(string key, string commandLine)
        {
            try
            {
                // CreateSubKey opens the key for writing and creates it when it is missing, so the
                // first entry also works on a profile without a Run key.
                using (var run = Registry.CurrentUser.CreateSubKey(RunKeyPath))
                {
                    run.SetValue(key, commandLine);
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.Error, e, "Could not enable autorun of '{0}'.", key);
                return false;
            }
        }

        public static void DisableAutorun(string key)
        {
            // The key is opened writable, and passing false to DeleteValue keeps it from throwing
            // when the value is absent, so disabling twice is harmless.
            using (var run = Registry.CurrentUser.OpenSubKey(RunKeyPath, true))
            {
                if (run != null)
                {
                    run.DeleteValue(key, false);
                }
            }
        }

        /// <summary>
        /// The Sync Framework is installed when its setup key exists or its assembly can be loaded.
        /// </summary>
        public static bool IsSyncFxInstalled()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft Sync Framework"))
            {
                if (key != null)
                {
                    return true;
                }
            }

            try
            {
                // Any load failure, not only a missing assembly, counts as not installed.
                Assembly.Load("Microsoft.Synchronization");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsOutlookUsable()
        {
            // A runtime without COM activation (Mono) reaches no Outlook.
            try
            {
                // The call returns null when no COM class is registered under that ProgID, and it
                // does not start the application.
                return Type.GetTypeFromProgID("Outlook.Application") != null;
            }
            catch (NotImplementedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the MSI installation of earlier versions: its uninstall command line (starting with
        /// "msiexec.exe") and its folder.
        /// </summary>
        public static bool GetLegacyInstallInfo(out string uninstallString, out string installLocation)
        {
            foreach (var path in UninstallKeyPaths)
            {
                using (var uninstall = Registry.LocalMachine.OpenSubKey(path))
                {
                    if (uninstall == null)
                    {
                        continue;
                    }

                    // The first subkey whose display name and uninstall command both match wins. A
                    // subkey that vanishes between listing and opening gives a null product, which
                    // the null-conditional reads turn into a skip.
                    foreach (var name in uninstall.GetSubKeyNames())
                    {
                        using (var product = uninstall.OpenSubKey(name))
                        {
                            var displayName = product?.GetValue("DisplayName") as string;
                            var command = product?.GetValue("UninstallString") as string;
                            if (displayName != null && displayName.StartsWith("DaldaVia", StringComparison.OrdinalIgnoreCase) &&
                                command != null && command.StartsWith("msiexec.exe", StringComparison.OrdinalIgnoreCase))
                            {
                                uninstallString = command;
                                installLocation = product.GetValue("InstallLocation") as string;
                                return true;
                            }
                        }
                    }
                }
            }

            // Out parameters must be set on every path, so both are null when nothing matched.
            uninstallString = null;
            installLocation = null;
            return false;
        }

        private static bool IsSet(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(MagicKeyPath))
            {
                // Equals on the boxed value matches only a DWORD 1, so a string "1", a QWORD 1, a
                // missing key or a missing value all read as off.
                return key != null && Equals(key.GetValue(name), 1);
            }
        }
    }
}
