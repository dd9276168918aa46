/*
 * Derives every per-configuration name the UI uses: file paths under the local application data
 * folder, named-pipe and IPC port names, and display keys. Nearly every member reads
 * ConfigurationName, which throws when neither a command-line override nor the "Configuration" app
 * setting exists. An empty configuration name selects the unqualified default variant of each
 * name. Pipe and port names also include the Windows user name, so each user gets separate
 * endpoints.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;

namespace DaldaVia.UI.Common
{
    public static class IdentifierHelper
    {
        public static readonly string ConfigFileExtension;
        public static readonly string LogFileExtension;

        static IdentifierHelper()
        {
            ConfigFileExtension = "config";
            LogFileExtension = "log";
            // Null means no override, so ConfigurationName reads the app setting.
            CommandLineConfigurationName = null;
        }

        public static string ApplicationTitle
        {
            // Needs a running WPF Application whose resources define "ApplicationTitle".
            get { return (string) Application.Current.FindResource("ApplicationTitle"); }
        }

        public static string ConfigurationName
        {
            get
            {
                // A command-line override takes precedence over app.config.
                if (CommandLineConfigurationName != null)
                    return CommandLineConfigurationName;
                var configurationName = ConfigurationManager.AppSettings["Configuration"];
                // Only a missing key throws; an empty value is allowed and means the default
                // configuration.
                if (ConfigurationManager.AppSettings["Configuration"] == null)
                {
                    throw new Exception("Configuration missing in AppSettings.");
                }

                return configurationName;
            }
        }

        public static string CommandLineConfigurationName { get; set; }

        public static string DaldaViaApplicationDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Example Vendor", "DaldaVia"); }
        }

        public static string ApplicationTitleWithConfiguration
        {
            get
            {
                // ConfigurationName can throw here, so even the title needs a configuration
                // setting; for "Test" the result is "<title> (Test)".
                if (String.IsNullOrEmpty(ConfigurationName))
                    return ApplicationTitle;
                return String.Format("{0} ({1})", ApplicationTitle, ConfigurationName);
            }
        }

        public static string ConfigurationFileName
        {
            get
            {
                return BuildConfigurationFilePath(ConfigurationName);
            }
        }

        public static string DatabaseFileName
        {
            get
            {
                var configurationName = ConfigurationName;
                if (String.IsNullOrEmpty(configurationName))
                    return Path.Combine(DaldaViaApplicationDataPath, "data", "daldavia.tic");
                // For configuration "Test" this gives <app data>\data\Test\daldavia.tic; without
                // one, <app data>\data\daldavia.tic.
                return Path.Combine(DaldaViaApplicationDataPath, "data", configurationName, "daldavia.tic");
            }
        }

        public static string Version
        {
            // Reports the version of the assembly containing this class, not of the entry
            // executable.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public static string Executable
        {
            // The main module file name, which ProcessInformationService looks for in the command
            // line.
            get { return Process.GetCurrentProcess().MainModule.ModuleName; }
        }

        internal static string ModelScriptPath
        {
            get
            {
                var configurationName = ConfigurationName;
                if (String.IsNullOrEmpty(configurationName))
                    return Path.Combine(DaldaViaApplicationDataPath, "scripts");
                return Path.Combine(DaldaViaApplicationDataPath, configurationName, "scripts");
            }
        }

        internal static string SignalTrackerKey
        {
            get { return CreateKeyName("daldavia signal tracker"); }
        }

        internal static string DaldaViaUIKey
        {
            get { return CreateKeyName("daldavia ui"); }
        }

        public static string BuildConfigurationFilePath(string configurationName)
        {
            // For configuration "Test" the result is DaldaVia.Test.config in the application data
            // folder, otherwise DaldaVia.config.
            if (String.IsNullOrEmpty(configurationName))
                return Path.Combine(DaldaViaApplicationDataPath, String.Format("DaldaVia.{0}", ConfigFileExtension));
            return Path.Combine(DaldaViaApplicationDataPath, String.Format("DaldaVia.{0}.{1}", configurationName, ConfigFileExtension));
        }

        public static string CreateLogFileName(string applicationName)
        {
            var configurationName = ConfigurationName;
            if (String.IsNullOrEmpty(configurationName))
                return Path.Combine(DaldaViaApplicationDataPath, String.Format("DaldaVia.{0}.{1}", applicationName, LogFileExtension));
            // For application "UI" and configuration "Test" the result is DaldaVia.UI.Test.log.
            return Path.Combine(DaldaViaApplicationDataPath, String.Format("DaldaVia.{0}.{1}.{2}", applicationName, configurationName, LogFileExtension));
        }

        /// <summary>
        /// With baseName "UI", configuration "Test" and the service suffix, the result is the pipe
        /// DaldaVia.UI.&lt;user&gt;.Test/Service on localhost; without the suffix it ends in "/"
        /// and serves as a host base address.
        /// </summary>
        public static string CreatePipeName(string baseName, bool includeServiceSuffix)
        {
            var configurationName = ConfigurationName;
            var suffix = "/";
            if (includeServiceSuffix)
                suffix = "/Service";
            if (String.IsNullOrEmpty(configurationName))
                return String.Format("net.pipe://localhost/DaldaVia.{0}.{1}{2}", baseName, Environment.UserName, suffix);
            return String.Format("net.pipe://localhost/DaldaVia.{0}.{1}.{2}{3}", baseName, Environment.UserName, configurationName, suffix);
        }

        public static string CreateIPCPortName(string baseName)
        {
            var configurationName = ConfigurationName;
            if (String.IsNullOrEmpty(configurationName))
                return String.Format("DaldaVia.{0}.{1}", baseName, Environment.UserName);
            return String.Format("DaldaVia.{0}.{1}.{2}", baseName, Environment.UserName, configurationName);
        }

        public static string CreateBlobDirectoryFromDatabaseLocation(string databaseFileName)
        {
            // The blob store sits in a "daldavia blob store" folder beside the database file.
            return Path.Combine(Path.GetDirectoryName(databaseFileName), "daldavia blob store");
        }

        internal static string CreateKeyName(string applicationName)
        {
            if (String.IsNullOrEmpty(ConfigurationName))
                return applicationName;
            // "daldavia ui" with configuration "Test" becomes "daldavia ui (Test)".
            return String.Format("{0} ({1})", applicationName, ConfigurationName);
        }
    }
}
