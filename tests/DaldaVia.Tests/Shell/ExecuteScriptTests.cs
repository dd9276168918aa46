/*
 * Checks which option combinations the console program accepts: parsing succeeds for every case
 * here, and Validate accepts exactly one of a script file, an action or a forced update.
 */
using DaldaVia.ExecuteScript;
using DaldaVia.UI.Common;
using Xunit;

namespace DaldaVia.Tests.Shell
{
    /// <summary>
    /// The console program's options: what Main accepts before it sets up anything.
    /// </summary>
    [Collection("DaldaViaApplication")]
    public class ExecuteScriptTests
    {
        /// <summary>
        /// -T and -q do not count as a job: -q alone names none and is invalid.
        /// </summary>
        [Theory]
        [InlineData(true, "-f", "a.py")]
        [InlineData(true, "--action", "APP_Import", "-T")]
        [InlineData(true, "--force-update")]
        [InlineData(false, "-f", "a.py", "--action", "APP_Import")]
        [InlineData(false, "-f", "a.py", "--action", "APP_Import", "--force-update")]
        [InlineData(false, "-q")]
        public void ExactlyOneOfFileActionOrUpdateIsValid(bool valid, params string[] args)
        {
            Options options;
            Assert.True(CommandLineOptions.Parse(args, out options));
            // It is Validate, not Parse, that rejects two jobs at once or none at all.
            Assert.Equal(valid, options.Validate());
        }
    }
}
