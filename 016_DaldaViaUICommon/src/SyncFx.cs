/*
 * Makes sure the sync framework is installed, downloading and silently installing the MSI that
 * matches the process bitness when the installation check fails. Success is judged only by running
 * that check again after the installer exits, and every failure is logged and reported as false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using DaldaVia.Common;
namespace DaldaVia.UI.Common
{
    public class SyncFx
    {
        public static bool EnsureInstalled()
        {
            if (MagicKeyHelper.IsSyncFxInstalled())
                return true;
            try
            {
                var uri = "https://updates.example/res/sync/";
                // The 64-bit package is chosen only when the process itself is 64-bit, not the
                // operating system.
                var filename = Environment.Is64BitProcess ? "Synchronization-v2.0-x64-ENU.msi" : "Synchronization-v2.0-x86-ENU.msi";

                var tempDir = Path.Combine(IdentifierHelper.DaldaViaApplicationDataPath, "syncsetup");
                var file = Path.Combine(tempDir, filename);
                var source = uri + filename;

                Logger.Write(LogLevel.Info, "Fetching and installing sync framework: {0}", source);
                if (!Directory.Exists(tempDir))
                {
                    Directory.CreateDirectory(tempDir);
                }

                using (var wc = new WebClient())
                {
                    // An existing file of the same name in the setup folder is overwritten.
                    wc.DownloadFile(source, file);
                }

                using (var process = new Process
                {
                    StartInfo =
                    {
                        FileName = "msiexec.exe",
                        Arguments = string.Format(" /qb /i \"{0}\" ALLUSERS=1", file),
                        WindowStyle = ProcessWindowStyle.Hidden
                    }
                })
                {
                    process.Start();
                    // Waits without a timeout; the installer's exit code is not read.
                    process.WaitForExit();
                }

                if (MagicKeyHelper.IsSyncFxInstalled())
                {
                    Logger.Write(LogLevel.Info, "Successfully installed sync framework.");
                    return true;
                }

                // This path also falls through to return false.
                Logger.Write(LogLevel.Error, "Tried installing sync framework but failed.");
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.Error, e, "Failed ensuring that sync framework is installed.");
            }

            return false;
        }
    }
}
