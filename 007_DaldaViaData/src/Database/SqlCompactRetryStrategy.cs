/*
 * Retry policy for SQL Server Compact calls that passes 3 and a five-second span to RetryStrategy.
 * Its Handler is HandleInternal, which decides for each exception. For some native error codes it
 * first resets state on the SqlCompactDbClient.
 */
namespace DaldaVia.Data.Database
{
    using System;
    using System.Data.SqlServerCe;
    using System.Linq;
    using DaldaVia.Common;
    using DaldaVia.Common.Database;

    class SqlCompactRetryStrategy : RetryStrategy
    {
        public SqlCompactRetryStrategy(SqlCompactDbClient dbClient)
            : base(3, TimeSpan.FromSeconds(5))
        {
            this.DbClient = dbClient;
            this.Handler = this.HandleInternal;
        }

        public SqlCompactDbClient DbClient { get; private set; }

        /// <summary>
        /// Returns false for native errors 25090 and 25615 and true for any other SqlCeException.
        /// </summary>
        private static bool CeHandler(SqlCeException e)
        {
            return e.NativeError != 25090 && 
                   e.NativeError != 25615;
        }

        private bool HandleInternal(Exception e)
        {
            var sqlCeException = e as SqlCeException;

            // For native error 25155, clears the client's command cache and releases its
            // connection before returning true.
            if (sqlCeException != null && sqlCeException.NativeError == 25155)
            {
                Logger.Write(LogLevel.Warning,
                    "SqlCompactRetryStrategy: Recovering from 25155.");

                this.DbClient.ClearCommandCache();
                this.DbClient.ReleaseConnection(true);
                return true;
            }
            else if (sqlCeException != null && sqlCeException.NativeError == 25615)
            {
                Logger.Write(LogLevel.Critical, "SqlCompactRetryStrategy: Recovering from 25615 by clearing command cache and retrying.");
                this.DbClient.ClearCommandCache();
                // Clears the command cache but returns false, the same result CeHandler gives for
                // this code.
                return false;
            }

            // Returns true for any exception that is not a SqlCeException. CeHandler decides the
            // remaining native errors.
            return sqlCeException == null || SqlCompactRetryStrategy.CeHandler(sqlCeException);
        }
    }
}
