/*
 * Adds shell switches to the shared command-line options: -m/--module names a module to load or
 * show, and -s/--silent skips the splash screen.
 */
using CommandLine;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Shell
{
    public class UICommandLineOptions : CommandLineOptions
    {
        [Option('m', "module", Required = false, HelpText = "Name of the module to load/show.")]
        public string ModuleToLoad { get; set; }

        [Option('s', "silent", Required = false, HelpText = "Does not show the splash screen.")]
        public bool Silent { get; set; }
    }
}
