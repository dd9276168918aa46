/*
 * Checks that command-line parsing fills its options object and, as a side effect, changes the
 * static configuration name and so the configuration file name.
 */
using DaldaVia.UI.Common;
using Xunit;

namespace DaldaVia.Tests.UICommon
{
    /// <summary>
    /// Shares its collection with the application tests because both change the static
    /// configuration name.
    /// </summary>
    [Collection("DaldaViaApplication")]
    public class CommandLineOptionsTests
    {
        [Fact]
        public void OptionsAreParsedAndTheConfigurationNameTakesEffect()
        {
            CommandLineOptions options;
            Assert.True(CommandLineOptions.Parse(new[] { "-c", "Other", "--wait-for-pid", "42", "--reset-configuration" }, out options));
            Assert.Equal(42, options.WaitForPID);
            Assert.True(options.ResetConfiguration);
            Assert.Equal("Other", IdentifierHelper.CommandLineConfigurationName);
            Assert.EndsWith("DaldaVia.Other.config", IdentifierHelper.ConfigurationFileName);

            // An unknown option makes parsing fail and leaves the options null.
            Assert.False(CommandLineOptions.Parse(new[] { "--no-such-option" }, out options));
            Assert.Null(options);
        }
    }
}
