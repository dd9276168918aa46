/*
 * Decides, for the base RetryStrategy, how an exception from a SQL Server Compact call is
 * answered; HandleInternal is assigned as the Handler. The lock and in-use errors 25090 and 25615
 * yield false. The missing-column error 25155, every other Compact error and every non-Compact
 * exception yield true. Two of these cases first reset state on the shared SqlCompactDbClient.
 */
using System.Data.SqlServerCe;

namespace DaldaVia.Data.Database
{
    using System;

    using DaldaVia.Common;
    using DaldaVia.Common.Database;

    /// <summary>
    /// Class holding a retry strategy for the SqlCompact database.
    /// </summary>
    internal class SqlCompactRetryStrategy : RetryStrategy
    {
        /// <summary>
        /// Initializes a new instance of the SqlCompactRetryStrategy class.
        /// </summary>
        /// <param name="dbClient">The client base.</param>
        public SqlCompactRetryStrategy(SqlCompactDbClient dbClient)
            : base(3, TimeSpan.FromSeconds(5))
        {
            this.DbClient = dbClient;
            // The handler is an instance method rather than the static CeHandler, because two of
            // its cases use DbClient.
            this.Handler = this.HandleInternal;
        }

        /// <summary>
        /// Gets the database client.
        /// </summary>
        public SqlCompactDbClient DbClient { get; private set; }

        /// <summary>
        /// Checks if the exception is a CE specific exception.
        /// </summary>
        /// <param name="e">the exception to check.</param>
        /// <returns>true, if CE related exception</returns>
        private static bool CeHandler(SqlCeException e)
        {
            // Only these two native codes map to false. Any other native error code, including new
            // or unknown ones, maps to true.
            switch (e.NativeError)
            {
                case 25090: // SQL Server Compact Edition could not obtain a shared database lock. 
                    return false;
                case 25615: // Database '<filename>' is in use.
                    return false;
                default:
                    return true;
            }
        }

        private bool HandleInternal(Exception e)
        {
            if (e is SqlCeException error)
            {
                switch (error.NativeError)
                {
                    case 25155: // Column Name '<column>' does not exist. Verify that the column name is correct.
                        Logger.Write(LogLevel.Warn, "SqlCompactRetryStrategy: Recovering from 25155.");
                        // Both the command cache and the connection are reset before answering, so
                        // the client drops its cached commands and releases its connection.
                        this.DbClient.ClearCommandCache();
                        this.DbClient.ReleaseConnection(true);
                        return true;
                    case 25615: // Database '<filename>' is in use.
                        Logger.Write(
                            LogLevel.Error,
                            "SqlCompactRetryStrategy: Recovering from 25615 by clearing command cache and retrying.");
                        // Only the command cache is cleared here. The connection is kept, unlike
                        // the 25155 case.
                        this.DbClient.ClearCommandCache();
                        return false;

                    default:
                        return CeHandler(error);
                }
            }

            // Exceptions that are not SqlCeException get the same answer as the 25155 case, but
            // without any reset of the client.
            return true;
        }
    }
}
