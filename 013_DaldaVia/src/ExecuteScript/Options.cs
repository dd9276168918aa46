/*
 * Declares the script runner's command-line switches on top of the shared CommandLineOptions base,
 * checks that they name exactly one job, and adds usage examples to the generated help text.
 */
using CommandLine;
using CommandLine.Text;
using DaldaVia.UI.Common;

namespace DaldaVia.ExecuteScript
{
    public class Options : CommandLineOptions
    {
        [Option('f', "file", HelpText = "Script file to execute.")]
        public string InputFile { get; set; }

        [Option("action", HelpText = "Name of the action to execute.")]
        public string ActionName { get; set; }

        [Option('o', "output", HelpText = "File to write script output to.")]
        public string OutputFile { get; set; }

        [Option('O', "overwrite", Default = false, HelpText = "Overwrite output file if it exists.")]
        public bool OutputOverwrite { get; set; }

        [Option('A', "append", Default = false, HelpText = "Append to output file if it exists.")]
        public bool OutputAppend { get; set; }

        [Option('T', "transaction", Default = false, HelpText = "Execute the script within a transaction.")]
        public bool UseTransaction { get; set; }

        [Option('s', "server", Default = false, HelpText = "Use the server data context instead of the client data context.")]
        public bool UseServerDataContext { get; set; }

        [Option('q', "quiet", Default = false, HelpText = "Don't print any output.")]
        public bool Quiet { get; set; }

        /// <summary>
        /// Counts the jobs requested: "-f a.py" gives 1+0+0 = 1 and is valid; "-f a.py --action X"
        /// gives 2 and no switches give 0, and both are rejected.
        /// </summary>
        public bool Validate()
        {
            // Exactly one of a file, an action or a forced update is required; Main exits right
            // after a forced update, so a file or an action beside it would not run.
            return (string.IsNullOrEmpty(this.InputFile) ? 0 : 1) + (string.IsNullOrEmpty(this.ActionName) ? 0 : 1) + (this.ForceUpdate ? 1 : 0) == 1;
        }

        /// <summary>
        /// The base settings go in first, and then two usage example lines are placed before the
        /// option list.
        /// </summary>
        protected override void AddAditionalSettings(HelpText text)
        {
            base.AddAditionalSettings(text);
            text.AddPreOptionsLine($"Usage example: {IdentifierHelper.Executable} -f myScript.py");
            text.AddPreOptionsLine($"\t{IdentifierHelper.Executable} -act ImportProjects");
        }
    }
}
