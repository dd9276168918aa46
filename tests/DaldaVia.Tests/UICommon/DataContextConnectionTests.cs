/*
 * Checks that a connection whose settings keep failing the version check retries once after the
 * handler accepts, then throws and stays uninitialized once the handler declines.
 */
using DaldaVia.Data.Database;
using DaldaVia.UI.Common;
using Xunit;

namespace DaldaVia.Tests.UICommon
{
    public class DataContextConnectionTests
    {
        [Fact]
        public void InitializeOrThrowThrowsWhenTheVersionCheckFailsAgainAfterTheHandler()
        {
            // Counts handler calls: the first returns true and leads to a retry, the second
            // returns false and ends in the throw, so the count is 2.
            var handled = 0;
            var connection = new DataContextConnection
            {
                Name = "Client",
                CreateSettings = () => { throw new VersionCheckException("outdated"); },
                // Like the application's upgrade handler: the first call deals with it, a second one declines.
                VersionCheckFailed = (c, interactive, status, initial) => ++handled == 1
            };

            Assert.Throws<VersionCheckException>(() => connection.InitializeOrThrow());
            Assert.Equal(2, handled);
            Assert.False(connection.Initialized);
        }
    }
}
