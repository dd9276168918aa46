/*
 * Fills the suite-wide name, support contact, website and help base held by
 * GlobalApplicationResources and HelpProvider; App.OnStartup calls it before the theme and base
 * startup are set up.
 */
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Help;

namespace DaldaVia.UI
{
    public static class DaldaViaApplicationSuiteInitializer
    {
        public static void SetGlobalApplicationResources()
        {
            GlobalApplicationResources.ApplicationSuiteName = @"daldavia";
            GlobalApplicationResources.ApplicationSupportEmail = @"support@vendor.example";
            GlobalApplicationResources.ApplicationWebsite = @"https://www.vendor.example";
            HelpProvider.HelpBase = @"https://docs.vendor.example";
        }
    }
}
