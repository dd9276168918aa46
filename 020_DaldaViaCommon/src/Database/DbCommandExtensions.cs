/*
 * Extension methods that run a DbCommand as a reader, non-query or scalar under a RetryStrategy.
 * Each attempt first makes sure the command's connection is open, opening it through the same
 * strategy if needed, then executes the command. The text from GetDebugInformation serves as both
 * the retry and the fatal log message.
 */
using System;
using System.Data.Common;
using System.Linq;

namespace DaldaVia.Common.Database
{
    public static class DbCommandExtensions
    {
        public static DbDataReader ExecuteReaderWithRetry(this DbCommand command, RetryStrategy strategy)
        {
            return strategy.Execute(
                () =>
                {
                    // This runs inside the retried delegate rather than once before it, so every
                    // attempt gets an open connection; an open that exhausts its own retries
                    // throws into this outer loop, which may retry again.
                    EnsureOpenConnection(command, strategy);

                    return command.ExecuteReader();
                }, () => GetDebugInformation(command), () => GetDebugInformation(command));
        }

        public static int ExecuteNonQueryWithRetry(this DbCommand command, RetryStrategy strategy)
        {
            return strategy.Execute(
                () =>
                {
                    EnsureOpenConnection(command, strategy);

                    return command.ExecuteNonQuery();
                }, () => GetDebugInformation(command), () => GetDebugInformation(command));
        }

        public static object ExecuteScalarWithRetry(this DbCommand command, RetryStrategy strategy)
        {
            return strategy.Execute(
                () =>
                {
                    EnsureOpenConnection(command, strategy);

                    return command.ExecuteScalar();
                }, () => GetDebugInformation(command), () => GetDebugInformation(command));
        }

        public static void EnsureOpenConnection(this DbCommand command, RetryStrategy strategy)
        {
            if (command.Connection == null)
            {
                throw new InvalidOperationException("Command has no connection.");
            }

            // Any state other than Open, not just Closed, leads to an open call.
            if (command.Connection.State != System.Data.ConnectionState.Open)
            {
                Logger.Write(LogLevel.Verbose, "Implicitly opening connection because state == {0}.", command.Connection.State);
                command.Connection.OpenWithRetry(strategy);
            }
        }

        public static string GetDebugInformation(this DbCommand command)
        {
            // Lists the command text and then only the parameters of DbType.Guid as "name = value"
            // lines; a command with a Guid @id and a string @name shows just @id.
            string result = string.Format("{0}{1}{2}", command.CommandText, Environment.NewLine, "with the following parameters " + Environment.NewLine + string.Join(Environment.NewLine,
                 (from p in command.Parameters.Cast<DbParameter>().Where(p => p.DbType == System.Data.DbType.Guid)
                  select p.ParameterName + " = " + p.Value.ToString()).ToArray()));

            return result;
        }
    }
}
