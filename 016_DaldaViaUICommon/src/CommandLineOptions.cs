/*
 * Defines the command-line switches for the UI executables and parses them with the CommandLine
 * library. On success, Parse runs HandleBasicOptions first, so a configuration name reaches
 * IdentifierHelper before callers read any other option. On failure it prints generated help to
 * the console. Parse is generic so that a subclass of these options can be parsed the same way.
 */
using CommandLine;
using CommandLine.Text;
using System;

namespace DaldaVia.UI.Common
{
    public class CommandLineOptions
    {
        [Option('c', "configuration", Required = false, HelpText = "Name of the configuration to use.")]
        public String ConfigurationName { get; set; }

        [Option("check-database", Required = false, HelpText = "Check the database file, write result to log file, quit.", Default = false)]
        public bool CheckDatabase { get; set; }

        [Option("repair-database", Required = false, HelpText = "Repair the database file, write result to log file, quit.", Default = false)]
        public bool RepairDatabase { get; set; }

        [Option("repair-option", Required = false, HelpText = "Use a specific repair mode/option. Use at your own risk.")]
        public string RepairOption { get; set; }

        [Option("reset-configuration", Required = false, HelpText = "Reset the configuration (to allow initial setup).", Default = false)]
        public bool ResetConfiguration { get; set; }

        [Option("email-logs", Required = false, HelpText = "Send logs via email.", Default = false)]
        public bool EmailLogs { get; set; }

        /// <summary>
        /// Defaults to 0; the reset-configuration restart in ApplicationHelper passes the old
        /// process id here.
        /// </summary>
        [Option("wait-for-pid", Required = false, Default = 0, HelpText = "Wait for an external process to terminate before starting up.")]
        public int WaitForPID { get; set; }

        [Option("force-update", Required = false, Default = false, HelpText = "Force updating the application.")]
        public bool ForceUpdate { get; set; }

        [Option("squirrel-install", Required = false, Hidden = true)]
        public String SquirrelInstall { get; set; }

        [Option("squirrel-updated", Required = false, Hidden = true)]
        public String SquirrelUpdated { get; set; }

        [Option("squirrel-obsolete", Required = false, Hidden = true)]
        public String SquirrelObsolete { get; set; }

        public Boolean IsSquirrelSetupOperation
        {
            get
            {
                // True when any of the three hidden setup options was given, even with an empty
                // value, because only null counts as absent.
                return (SquirrelInstall != null || SquirrelUpdated != null || SquirrelObsolete != null);
            }
        }

        [Option("squirrel-firstrun", Required = false, Hidden = true)]
        public bool SquirrelFirstRun { get; set; }

        public static void HandleBasicOptions(CommandLineOptions options)
        {
            // Only an explicit name overrides IdentifierHelper; without -c, its configuration name
            // is left unchanged.
            if(options.ConfigurationName != null)
            {
                IdentifierHelper.CommandLineConfigurationName = options.ConfigurationName;
            }
        }

        public static Boolean Parse<T>(String[] args, out T options) where T: CommandLineOptions
        {
            var parser = new Parser();
            T parsedOptions = null;

            // Exceptions from parsing or from either callback are swallowed; options then stays
            // null and the method returns false.
            try
            {
                var result = parser.ParseArguments<T>(args);
                result.WithParsed((T o) =>
                {
                    // goes first, because other commands not required can fail, which would potentially break app usage if config name is specified in file name only
                    HandleBasicOptions(o);

                    // Stored only after HandleBasicOptions returns, so an exception there leaves
                    // the result null.
                    parsedOptions = o;
                });

                result.WithNotParsed(errs =>
                {
                    // The help text shows the current version and lists every option of T, each
                    // followed by a blank line.
                    var helpText = new HelpText(string.Format("DaldaVia {0}", IdentifierHelper.Version));
                    helpText.AdditionalNewLineAfterOption = true;
                    helpText.Copyright = new CopyrightInfo("Example Vendor Ltd", 2010, 2011, 2012, 2013, 2014, 2015, 2016, 2017, 2018);
                    helpText.AddOptions(result);
                    Console.Write(helpText);
                });
            }
            catch (Exception)
            {
            }

            options = parsedOptions;
            // True only when the parsed callback ran to the end and stored the options.
            return (options != null);
        }

        protected virtual void AddAditionalSettings(HelpText text) 
        {
        }
    }
}
