/*
 * Opens a DbConnection under a RetryStrategy, logging the method name as both the retry and the
 * fatal message.
 */
using System.Data.Common;

namespace DaldaVia.Common.Database
{
    public static class DbConnectionExtensions
    {
        public static void OpenWithRetry(this DbConnection connection, RetryStrategy strategy)
        {
            strategy.Execute(() => connection.Open(), () => "DbConnectionExtensions.OpenWithRetry", () => "DbConnectionExtensions.OpenWithRetry");
        }
    }
}
