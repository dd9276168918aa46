/*
 * Runs either one script file or one named model action against a data context from the command
 * line, then sends the text output to a file and, unless quiet, to the console. Main builds the
 * composition container, parses and validates the options and starts logging. It then loads
 * settings, sets up a data context of the chosen connection type and blob encryption, and forces
 * creation of each exported framework module before constructing ExecuteScript and calling Do. Do
 * looks the connection up by that same connection type and can wrap the run in a database
 * transaction. Exit codes are 0 after success or a forced update, 1 when options fail or
 * maintenance operations were handled, and -1 when any exception reaches Main.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using CommandLine.Text;
using DaldaVia.Common;
using DaldaVia.Common.Modularity;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Scripting;
using DaldaVia.Programmability;
using DaldaVia.UI;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using Environment = System.Environment;

namespace DaldaVia.ExecuteScript
{
    public class ExecuteScript
    {
        public ExecuteScript(Options options)
        {
            Options = options;
        }

        private Options Options { get; set; }

        public static void Main(string[] args)
        {
            // The MEF container of this program: its own assembly and the suite's assemblies beside it (modules,
            // feature providers), set before anything asks CompositionCatalog.Current for exports.
            CompositionCatalog.Current = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(ExecuteScript).Assembly), new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "DaldaVia.*.dll")), true);
            TLS.SetupClientProtocols();
            ApplicationHelper.EnableStartupOptimizations();
            ApplicationHelper.SendLogEmail = ErrorReportHandler.SendLogMail;
            // Parse fills the options and Validate requires exactly one job, so a failure at
            // either step ends the process with exit code 1 and nothing else is started.
            if (CommandLineOptions.Parse(args, out Options options) && options.Validate())
            {
                // Logging starts at LogLevel.All before settings exist, so the forced-update
                // branch and settings loading are logged in full.
                Logger.Initialize(IdentifierHelper.CreateLogFileName("ExecuteScript"), LogLevel.All);

                // A forced update exits with 0 before settings, data contexts or modules are
                // touched.
                if (options.ForceUpdate)
                {
                    SquirrelUpdate.UpdateNow();
                    Environment.Exit(0);
                }

                try
                {
                    DaldaViaApplication.Current.InitializeSettings();
                    // Once settings are loaded, their minimum log level replaces the LogLevel.All
                    // used until now.
                    Logger.LogLevel = DaldaViaApplication.Current.ApplicationSettings.MinimumLogLevel;

                    // When this reports that maintenance operations were handled, the run stops
                    // with exit code 1 and no script or action executes.
                    if (ApplicationHelper.HandleMaintenanceOperations(options))
                    {
                        Environment.Exit(1);
                    }

                    Logger.Write(LogLevel.All, "OnStartup");
                    // The same one-element array goes to both connection-type arguments, so only
                    // the type picked by the -s flag is set up, and Do later searches for exactly
                    // that type.
                    ConnectionType[] serverContext = { options.UseServerDataContext ? ConnectionType.FullServerDataContext : ConnectionType.WorkManager };
                    DaldaViaApplication.Current.InitializeDataContext(false, serverContext, serverContext, false);

                    if (options.UseServerDataContext)
                    {
                        // In server mode, First throws if no full server connection exists, and
                        // the exception reaches the catch below, giving exit code -1.
                        DaldaViaApplication.Current.InitializeBlobEncryption(
                            DataContextConnections.Current.First(dcc => dcc.ConnectionType == ConnectionType.FullServerDataContext).FullDataContext);
                    }
                    else
                    {
                        DaldaViaApplication.Current.InitializeBlobEncryption();
                    }

                    // The exports are lazy, so reading Value constructs each module not yet
                    // created and makes it ready before the script runs.
                    foreach (var module in CompositionCatalog.Current.GetExports<FrameworkModule, FrameworkModuleMetadata>())
                    {
                        if (!module.IsValueCreated)
                        {
                            // this initializes the module
                            var unused = module.Value;
                        }
                    }

                    new ExecuteScript(options).Do();

                    Logger.Write(LogLevel.All, "Done (Success)");
                    DaldaViaApplication.Current.Dispose();
                    Logger.Shutdown();
                    Environment.Exit(0);
                }
                catch (Exception unhandledException)
                {
                    Logger.Write(LogLevel.Error, unhandledException);
                    DaldaViaApplication.Current.Dispose();
                    Logger.Shutdown();
                    Environment.Exit(-1);
                }
            }
            else
            {
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Looks the action up by name in the model, runs it with a fresh ExecutionContext bound to
        /// the given data context, and returns the text gathered in ScriptOutput; an unknown name
        /// throws, which Main turns into exit code -1.
        /// </summary>
        private string ExecuteAction(DataContext dataContext)
        {
            if (dataContext.Model.Actions.Contains(Options.ActionName))
            {
                ExecutionContext context = new ExecutionContext
                {
                    DataContext = dataContext
                };

                dataContext.Model.Actions[Options.ActionName].Execute(context);

                return context.ScriptOutput;
            }
            else
            {
                throw new ApplicationException($"Action {Options.ActionName} could not be found.");
            }
        }

        /// <summary>
        /// Picks the connection of the same type Main initialized, runs the file or the action on
        /// its full data context, then writes and prints the output.
        /// </summary>
        private void Do()
        {
            var requestedType = ConnectionType.WorkManager;
            if (Options.UseServerDataContext)
            {
                requestedType = ConnectionType.FullServerDataContext;
            }

            var connection = DataContextConnections.Current.FirstOrDefault(dc => dc.ConnectionType == requestedType);
            // The null check is made on DataContext, while the work itself runs on
            // FullDataContext.
            if (connection == null || connection.DataContext == null)
            {
                throw new ApplicationException("Could not get a data context.");
            }

            var dataContext = connection.FullDataContext;
            string output = string.Empty;

            // The transaction begins before either job runs and is committed only after it
            // returns; any exception rolls it back and is rethrown, so Main exits with -1.
            if (Options.UseTransaction)
            {
                Logger.Write(LogLevel.All, "Beginning transaction.");
                dataContext.DbClient.BeginTransaction();
                try
                {
                    // When both a file and an action are set, the file wins, although Validate
                    // already lets only one of them through.
                    if (!string.IsNullOrEmpty(Options.InputFile))
                    {
                        output = dataContext.ExecuteScriptReturnOutput(ExecutionInfo.FromString(File.ReadAllText(Options.InputFile)));
                    }
                    else if (!string.IsNullOrEmpty(Options.ActionName))
                    {
                        output = ExecuteAction(dataContext);
                    }

                    Logger.Write(LogLevel.All, "Committing transaction.");
                    dataContext.DbClient.TryCommitTransaction();
                }
                catch (Exception)
                {
                    dataContext.DbClient.TryRollbackTransaction();
                    Logger.Write(LogLevel.All, "Rolling back transaction.");
                    throw;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(Options.InputFile))
                {
                    output = dataContext.ExecuteScriptReturnOutput(ExecutionInfo.FromString(File.ReadAllText(Options.InputFile)));
                }
                else if (!string.IsNullOrEmpty(Options.ActionName))
                {
                    output = ExecuteAction(dataContext);
                }
            }

            // A missing output file is created; an existing one is appended with -A, otherwise
            // overwritten with -O, otherwise an ArgumentException is thrown. Append is checked
            // first, so with both flags the file is appended.
            if (!string.IsNullOrEmpty(Options.OutputFile))
            {
                if (File.Exists(Options.OutputFile))
                {
                    if (Options.OutputAppend)
                    {
                        Logger.Write(LogLevel.All, "Appending to file {0}.", Options.OutputFile);
                        File.AppendAllText(Options.OutputFile, output);
                    }
                    else if (Options.OutputOverwrite)
                    {
                        Logger.Write(LogLevel.All, "Overwriting file {0}.", Options.OutputFile);
                        File.WriteAllText(Options.OutputFile, output);
                    }
                    else
                    {
                        throw new ArgumentException(
                            "Output file already exists. Use append/overwrite options if appropriate.");
                    }
                }
                else
                {
                    Logger.Write(LogLevel.All, "Creating file {0}.", Options.OutputFile);
                    File.WriteAllText(Options.OutputFile, output);
                }
            }

            // The output is always logged, and quiet mode only suppresses the console copy.
            Logger.Write(LogLevel.All, "Script Output:\r\n{0}", output);

            if (!Options.Quiet)
            {
                Console.WriteLine(output);
            }
        }
    }
}
