/*
 * Extension overloads that, when the logger is initialized, write an audit "Shutdown" entry (with
 * the exit code, if one is given) and shut the logger down before asking WPF to shut the
 * application down.
 */
using System;
using System.Windows;
using DaldaVia.Common;

namespace DaldaVia.UI.Common
{
    public static class ApplicationExtensions
    {
        public static void ShutdownClean(this Application application)
        {
            if (Logger.IsInitialized)
            {
                Logger.Write(LogLevel.Audit, "Shutdown");
                Logger.Shutdown();
            }

            application.Shutdown();
        }

        public static void ShutdownClean(this Application application, Int32 exitCode)
        {
            if (Logger.IsInitialized)
            {
                Logger.Write(LogLevel.Audit, "Shutdown {0}", exitCode);
                Logger.Shutdown();
            }

            application.Shutdown(exitCode);
        }
    }
}
