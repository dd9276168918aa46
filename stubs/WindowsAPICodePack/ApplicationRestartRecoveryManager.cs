// Plain stand-in of the Code Pack's restart registration: there is no Windows Restart Manager here, so the registration is only kept.
using System;

namespace Microsoft.WindowsAPICodePack.ApplicationServices
{
    [Flags]
    public enum RestartRestrictions
    {
        None = 0,
        NotOnCrash = 1,
        NotOnHang = 2,
        NotOnPatch = 4,
        NotOnReboot = 8,
    }

    public class RestartSettings
    {
        public RestartSettings(string command, RestartRestrictions restrictions)
        {
            Command = command;
            Restrictions = restrictions;
        }

        public string Command { get; }

        public RestartRestrictions Restrictions { get; }
    }

    public static class ApplicationRestartRecoveryManager
    {
        public static RestartSettings RestartSettings { get; private set; }

        public static void RegisterForApplicationRestart(RestartSettings settings)
        {
            RestartSettings = settings;
        }
    }
}
