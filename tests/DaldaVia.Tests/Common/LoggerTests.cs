/*
 * Initializes the logger at Warning level, writes messages of several severities, shuts it down,
 * and reads the XML file it produced. A second initialization with the same name shows that the
 * previous file is kept under a numbered name.
 */
using System;
using System.IO;
using DaldaVia.Common;
using Xunit;

namespace DaldaVia.Tests.Common
{
    public class LoggerTests
    {
        [Fact]
        public void Only_messages_at_least_as_severe_as_the_log_level_reach_the_file_and_the_last_log_is_kept()
        {
            // A fresh folder per run keeps the log files apart from other runs and lets the
            // finally block delete everything at once.
            var name = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "DaldaVia.Test.log");
            try
            {
                Logger.Initialize(name, LogLevel.Warning);
                Logger.Write(LogLevel.Error, "failed {0}", "saving");
                Logger.Write(LogLevel.Warn, new InvalidOperationException("broken chunk"), "chunk {0}", 7);
                Logger.Write(LogLevel.Info, "started");
                // The Debug message is passed as a factory that throws, so the test passes only if
                // filtered messages are never built.
                Logger.Write(LogLevel.Debug, () => throw new InvalidOperationException("built although filtered"));
                Logger.Shutdown();
                // Writes after Shutdown must not reach the file, even at Critical level.
                Logger.Write(LogLevel.Critical, "after shutdown");

                // The logger appends ".xml" to the given name.
                var log = File.ReadAllText(name + ".xml");
                Assert.Contains("failed saving", log);
                Assert.Contains("chunk 7", log);
                Assert.Contains("broken chunk", log);
                Assert.DoesNotContain("started", log);
                Assert.DoesNotContain("after shutdown", log);

                Logger.Initialize(name, LogLevel.All);
                Logger.Write(LogLevel.Trace, "second run");
                Logger.Shutdown();
                // Initializing again with the same name moves the first run's log to ".xml.1" and
                // starts a new ".xml".
                Assert.Contains("failed saving", File.ReadAllText(name + ".xml.1"));
                Assert.Contains("second run", File.ReadAllText(name + ".xml"));
            }
            finally
            {
                // Shutdown runs again here so that a failed assertion still releases the log file
                // before its folder is deleted.
                Logger.Shutdown();
                Directory.Delete(Path.GetDirectoryName(name), true);
            }
        }
    }
}
