/*
 * Runs a synchronous or asynchronous operation and runs it again after failures until it succeeds,
 * the handler says to give up, or the retry limit is reached; in the last two cases the original
 * exception is rethrown. The handler returns true to stop retrying. Retry and RetryCompleted
 * events report each retry and the final outcome, and both paths write the caller's description
 * plus the exception to the Logger. Three shared static instances are created lazily, each with a
 * different handler.
 */
using System;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace DaldaVia.Common.Database
{
    public class RetryStrategy
    {
        /// <summary>
        /// Shared instances created on first use by the matching static properties.
        /// </summary>
        private static RetryStrategy defaultSqlAzureRetryStrategy;
        private static RetryStrategy defaultSqlCeRetryStrategy;
        private static RetryStrategy defaultNoopRetryStrategy;
        /// <summary>
        /// Retries allowed after the first attempt, so the operation runs at most maxRetryCount + 1
        /// times.
        /// </summary>
        private readonly int maxRetryCount;
        private readonly TimeSpan retryInterval;

        public RetryStrategy(Func<Exception, bool> handler, int maxRetryCount = 3, TimeSpan? retryInterval = null)
            : this(maxRetryCount, retryInterval)
        {
            this.Handler = handler;
        }

        protected internal RetryStrategy(int maxRetryCount = 3, TimeSpan? retryInterval = null)
        {
            this.maxRetryCount = maxRetryCount;
            if (retryInterval.HasValue)
            {
                this.retryInterval = retryInterval.Value;
            }
            else
            {
                // Pause between retries when none is given.
                this.retryInterval = TimeSpan.FromSeconds(1);
            }
        }

        public static RetryStrategy DefaultSqlAzureRetryStrategy
        {
            get
            {
                if (defaultSqlAzureRetryStrategy == null)
                {
                    // CompareExchange stores the new instance only while the field is still null,
                    // so concurrent first reads all return the single instance that won and any
                    // other is discarded.
                    Interlocked.CompareExchange(ref defaultSqlAzureRetryStrategy, new RetryStrategy(HandleSqlAzure), null);
                }

                return defaultSqlAzureRetryStrategy;
            }
        }

        public static RetryStrategy DefaultSqlCeRetryStrategy
        {
            get
            {
                if (defaultSqlCeRetryStrategy == null)
                {
                    defaultSqlCeRetryStrategy = new RetryStrategy(HandleSqlCe);
                }

                return defaultSqlCeRetryStrategy;
            }
        }

        public static RetryStrategy DefaultNoopRetryStrategy
        {
            get
            {
                if (defaultNoopRetryStrategy == null)
                {
                    defaultNoopRetryStrategy = new RetryStrategy(NoopHandler);
                }

                return defaultNoopRetryStrategy;
            }
        }

        /// <summary>
        /// Returns true to give up on the exception, false to allow another retry.
        /// </summary>
        protected Func<Exception, bool> Handler { get; set; }

        public event EventHandler<RetryEventArgs> Retry;

        public event EventHandler<RetryCompletedEventArgs> RetryCompleted;

        /// <summary>
        /// Returns false, meaning keep retrying, when any error in a SqlException has one of the
        /// listed numbers, or for a TimeoutException; every other exception, including a
        /// SqlException with no listed number, returns true.
        /// </summary>
        public static bool HandleSqlAzure(Exception e)
        {
            SqlException ex = e as SqlException;
            if (ex != null)
            {
                foreach (SqlError error in ex.Errors)
                {
                    switch (error.Number)
                    {
                        case 40501:
                            return false;

                        // Other transient errors
                        case 20:
                        case 64:
                        case 233:
                        case 10053:
                        case 10054:
                        case 10060:
                        case 40197:
                        case 40613:
                            return false;
                    }
                }
            }
            else if (e is TimeoutException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Never gives up, so failures are retried until the retry limit.
        /// </summary>
        public static bool HandleSqlCe(Exception e)
        {
            return false;
        }

        public TResult Execute<TResult>(Func<TResult> func, Func<string> retryInfo, Func<string> fatalInfo)
        {
            // With maxRetryCount 3: attempt 0 fails, Retry fires with 1 and the loop repeats at
            // once; attempts 1 and 2 fail, fire 2 and 3 and each waits retryInterval; attempt 3
            // fails and 3 >= 3 rethrows, so func runs four times.
            int attempt = 0;
            for (; ; )
            {
                try
                {
                    TResult result = func();

                    // Success is reported only when at least one retry happened.
                    if (attempt > 0)
                    {
                        this.OnRetryCompleted(true);
                    }

                    return result;
                }
                catch (Exception e)
                {
                    // The handler is consulted on every failure, even once the limit is reached.
                    var giveUp = this.Handler(e);

                    if (attempt >= maxRetryCount || giveUp)
                    {
                        Logger.Write(LogLevel.Error, () => string.Format("RetryStrategy: {0}\r\n{1}\r\n{2}", fatalInfo(), e.Message, e.StackTrace));

                        // Raised on giving up even when no retry took place; the bare throw keeps
                        // the original stack trace.
                        this.OnRetryCompleted(false);
                        throw;
                    }

                    this.OnRetry(attempt + 1);

                    Logger.Write(LogLevel.Information, () => string.Format("RetryStrategy: {0}\r\n{1}\r\n{2}", retryInfo(), e.Message, e.StackTrace));
                }

                // Reached only after a failure; the first retry runs without delay and later ones
                // wait retryInterval.
                if (attempt > 0)
                {
                    Thread.Sleep(this.retryInterval);
                }

                attempt++;
            }
        }

        public async Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> func, Func<string> retryInfo, Func<string> fatalInfo)
        {
            // Same loop as Execute, but the wait uses Task.Delay so no thread is blocked.
            int retryCount = 0;
            for (; ; )
            {
                try
                {
                    var result = await func();

                    if (retryCount > 0)
                    {
                        this.OnRetryCompleted(true);
                    }

                    return result;
                }
                catch (Exception e)
                {
                    var giveUp = this.Handler(e);

                    if (retryCount >= maxRetryCount || giveUp)
                    {
                        Logger.Write(LogLevel.Error, () => string.Format("RetryStrategy: {0}\r\n{1}\r\n{2}", fatalInfo(), e.Message, e.StackTrace));

                        this.OnRetryCompleted(false);
                        throw;
                    }

                    this.OnRetry(retryCount + 1);

                    Logger.Write(LogLevel.Information, () => string.Format("RetryStrategy: {0}\r\n{1}\r\n{2}", retryInfo(), e.Message, e.StackTrace));
                }

                if (retryCount > 0)
                {
                    await Task.Delay(this.retryInterval);
                }

                retryCount++;
            }
        }

        public void Execute(Action func, Func<string> retryInfo, Func<string> fatalInfo)
        {
            this.Execute(
                () =>
                {
                    func();
                    // A dummy result lets the action reuse the generic retry loop.
                    return null as object;
                }, retryInfo, fatalInfo);
        }

        public Task ExecuteAsync(Func<Task> func, Func<string> retryInfo, Func<string> fatalInfo)
        {
            return this.ExecuteAsync(
                async () =>
                {
                    await func();
                    return null as object;
                }, retryInfo, fatalInfo);
        }

        protected virtual void OnRetry(int attempt)
        {
            if (this.Retry != null)
            {
                // TotalAttempts carries the retry limit, not the total number of runs.
                this.Retry(this, new RetryEventArgs(attempt, this.maxRetryCount));
            }
        }

        protected virtual void OnRetryCompleted(bool successful)
        {
            if (this.RetryCompleted != null)
            {
                this.RetryCompleted(this, new RetryCompletedEventArgs(successful));
            }
        }

        /// <summary>
        /// Always gives up, so DefaultNoopRetryStrategy runs the operation once and rethrows any
        /// failure.
        /// </summary>
        private static bool NoopHandler(Exception e)
        {
            return true;
        }
    }
}
