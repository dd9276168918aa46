using System;
using System.Linq;
using DaldaVia.Tests.ImportExport;
using DaldaVia.UI.Common;
using DaldaVia.UI.Shell;
using Xunit;

namespace DaldaVia.Tests.Shell
{
    /// <summary>
    /// The module the shell selects first, from the command line the signal tracker starts the program with
    /// (ProcessHelper.StartSignalTrackerConfiguration). It runs in an application domain of its own: the parse sets the
    /// configuration name of the process (-c), and the modules' view models load WindowsBase (see NavigationTreeTests).
    /// </summary>
    public class ModuleSelectionTests
    {
        [Fact]
        public void TheModuleNamedOnTheCommandLineIsSelectedOverTheFirst()
        {
            var domain = AppDomain.CreateDomain("Shell", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                ((ModuleSelectionScenario)domain.CreateInstanceAndUnwrap(typeof(ModuleSelectionScenario).Assembly.FullName, typeof(ModuleSelectionScenario).FullName)).Run();
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }

    public class ModuleSelectionScenario : MarshalByRefObject
    {
        /// <summary>
        /// A failure crosses the application domains as its text (xunit's exceptions do not serialize).
        /// </summary>
        public void Run()
        {
            using (var db = new LocalDatabase())
            {
                try
                {
                    ModuleSelectionSession.Run(db);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(ex.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Compiled only when called, after the database is made.
    /// </summary>
    internal static class ModuleSelectionSession
    {
        public static void Run(LocalDatabase db)
        {
            var connection = new DataContextConnection { Name = "Local", DataContext = db.Context };
            var modules = new[] { "DaldaVia.UI.Modules.Navigation.NavigationModule", "DaldaVia.UI.Modules.SignalTracker.SignalTrackerModule" }
                .Select(type => new ShellModuleViewModel(connection, db.NewObject("UIModule", "UIModuleName", type, "UIModuleInvariantFriendlyName", type, "UIModuleTypeName", type)))
                .ToList();

            UICommandLineOptions options;
            Assert.True(CommandLineOptions.Parse("-m DaldaVia.UI.Modules.SignalTracker.SignalTrackerModule -c Test".Split(' '), out options));
            Assert.Same(modules[1], ShellModuleViewModel.SelectFirst(modules, options.ModuleToLoad));

            // Started without -m, the shell selects the first module.
            Assert.True(CommandLineOptions.Parse(new string[0], out options));
            Assert.Same(modules[0], ShellModuleViewModel.SelectFirst(modules, options.ModuleToLoad));
        }
    }
}
