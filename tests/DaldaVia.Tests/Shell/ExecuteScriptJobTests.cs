/*
 * Runs the console program's script job against a fresh local database in a temporary folder. The
 * constructor saves settings that point at a new database file, creates that database, installs
 * system entities through a short-lived data context, then opens the application's data context.
 * Dispose tears the application down and deletes the folder. Run writes a script, parses a command
 * line into options and invokes the job's non-public Do method; the tests then read its effects
 * back through Context and the output file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common;
using Xunit;

namespace DaldaVia.Tests.Shell
{
    /// <summary>
    /// The console program's job on the local database of its settings: the data context Main opens, then its run of the
    /// options (Main itself ends the process, and its maintenance step and MEF catalog of the WPF assemblies need WPF).
    /// </summary>
    [Collection("DaldaViaApplication")]
    public class ExecuteScriptJobTests : IDisposable
    {
        /// <summary>
        /// Saves one SYS_Device and prints one line, so both the database write and the output file
        /// can be checked.
        /// </summary>
        private const string SaveDevice = "Context.SaveObject(Context.CreateSYS_Device({'SYS_DeviceName': 'Laptop'}))\nprint('saved')\n";

        /// <summary>
        /// xunit builds one instance per fact, so each fact gets its own folder and database file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        private readonly string output;

        public ExecuteScriptJobTests()
        {
            Directory.CreateDirectory(this.folder);
            // Points XDG_DATA_HOME into the temporary folder, so data located through it stays
            // there and is deleted with it.
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.folder, "data"));
            IdentifierHelper.CommandLineConfigurationName = "Test";
            this.output = Path.Combine(this.folder, "out.txt");

            // The account's local database as the first-run configuration leaves it, then the connection Main opens.
            var application = DaldaViaApplication.Current;
            application.InitializeSettings();
            var settings = application.ApplicationSettings;
            settings.ClientDatabaseFilename = Path.Combine(this.folder, "daldavia.tic");
            settings.UserAccountId = Guid.NewGuid();
            settings.Save();
            // Creates the empty database file that the settings name, for this account id.
            SqlCompactDbClient.CreateDatabase(settings.ClientConnectionString, settings.UserAccountId);
            // Opened and disposed at once: this context only installs the missing system entities
            // and objects, leaving the database as the first run would.
            DataContext.Create(new DataContextSettings
            {
                DataContextType = DataContextType.Client,
                InstallMissingSystemEntities = true,
                DbClientSettings = new DbClientSettings { ConnectionString = settings.ClientConnectionString, UserAccountId = settings.UserAccountId, InstallMissingSystemObjects = true },
            }).Dispose();
            ConnectionType[] workManager = { ConnectionType.WorkManager };
            // Must succeed, or Context below has no open connection to use.
            Assert.True(application.InitializeDataContext(false, workManager, workManager, false));
        }

        /// <summary>
        /// Single throws unless exactly one connection is open, and the constructor's
        /// InitializeDataContext opens that one.
        /// </summary>
        private static DataContext Context => DataContextConnections.Current.Single().FullDataContext;

        public void Dispose()
        {
            // The application is disposed first, so its hold on the database file ends before the
            // folder is deleted.
            DaldaViaApplication.Current.Dispose();
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void ScriptRunsInATransactionOnTheLocalDatabaseAndItsOutputIsWritten()
        {
            this.Run(SaveDevice);

            Assert.Equal("saved", File.ReadAllText(this.output).Trim());
            var devices = Context.Select("From D In SYS_Device Select D"); Assert.Equal(1, devices.Count);
            Assert.Equal("Laptop", devices.Single().GetMember("SYS_DeviceName"));
        }

        [Fact]
        public void FailingScriptIsRolledBackAndWritesNoOutput()
        {
            // Do is called through reflection, so the script's exception arrives wrapped in
            // TargetInvocationException.
            var error = Assert.Throws<TargetInvocationException>(() => this.Run(SaveDevice + "raise Exception('stop')\n"));

            Assert.Contains("stop", error.InnerException.Message);
            // The device saved before the raise is gone, so the script's work was rolled back as a
            // whole.
            Assert.Empty(Context.Select("From D In SYS_Device Select D"));
            Assert.False(File.Exists(this.output));
        }

        private void Run(string script)
        {
            var file = Path.Combine(this.folder, "script.py");
            File.WriteAllText(file, script);
            DaldaVia.ExecuteScript.Options options;
            // The arguments are the script file, -T, the output file and -q, parsed as Main would
            // receive them.
            Assert.True(CommandLineOptions.Parse(new[] { "-f", file, "-T", "-o", this.output, "-q" }, out options));
            // Do is non-public, hence the reflection lookup; it runs the parsed options on the
            // data context the constructor opened.
            typeof(DaldaVia.ExecuteScript.ExecuteScript).GetMethod("Do", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new DaldaVia.ExecuteScript.ExecuteScript(options), null);
        }
    }
}
