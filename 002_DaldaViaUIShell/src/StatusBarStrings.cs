/*
 * Builds the status-bar update notice by inserting the suite name into a localized format string,
 * each time it is read.
 */
using DaldaVia.UI.Common;
using DaldaVia.UI.Shell.Properties ;

namespace DaldaVia.UI.Shell
{
   public static class StatusBarStrings
    {
        public static string VersionUpdateAvailable =>
            string.Format(Resources.ShellStatusBar_VersionUpdateAvailable, GlobalApplicationResources.ApplicationSuiteName);
    }
}
