// Plain stand-in of Squirrel's SquirrelAwareApp: runs the program's hooks for the installer events named on the command line.
using System;
using System.Linq;

namespace Squirrel
{
    public static class SquirrelAwareApp
    {
        /// <summary>
        /// "--squirrel-install|updated|obsolete|uninstall VERSION" run their hook and end the process;
        /// "--squirrel-firstrun" runs onFirstRun and goes on.
        /// </summary>
        public static void HandleEvents(Action<Version> onInitialInstall = null, Action<Version> onAppUpdate = null, Action<Version> onAppObsoleted = null,
            Action<Version> onAppUninstall = null, Action onFirstRun = null, string[] commandLineArgs = null)
        {
            var args = commandLineArgs ?? Environment.GetCommandLineArgs().Skip(1).ToArray();
            if (args.Length == 0 || !args[0].StartsWith("--squirrel-", StringComparison.Ordinal))
            {
                return;
            }

            if (args[0] == "--squirrel-firstrun")
            {
                onFirstRun?.Invoke();
                return;
            }

            var hook = args[0] == "--squirrel-install" ? onInitialInstall
                : args[0] == "--squirrel-updated" ? onAppUpdate
                : args[0] == "--squirrel-obsolete" ? onAppObsoleted
                : args[0] == "--squirrel-uninstall" ? onAppUninstall
                : null;
            if (hook != null && args.Length > 1)
            {
                hook(new Version(args[1]));
                Environment.Exit(0);
            }
        }
    }
}
