/*
 * Checks RetryStrategy's attempt counting, its Retry and RetryCompleted events, how it returns a
 * later attempt's result, and how the async path hands the last failure to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DaldaVia.Common.Database;
using Xunit;

namespace DaldaVia.Tests.Common
{
    public class RetryStrategyTests
    {
        [Fact]
        public void Execute_retries_a_failing_command_the_set_number_of_times_then_gives_up()
        {
            // A retry count of 2 with no delay: the command runs once, then up to twice more.
            var strategy = new RetryStrategy(e => false, 2, TimeSpan.Zero);
            var retries = new List<int>();
            var completed = new List<bool>();
            strategy.Retry += (s, e) => retries.Add(e.Attempt);
            strategy.RetryCompleted += (s, e) => completed.Add(e.Successful);
            int runs = 0;

            Assert.Throws<TimeoutException>(() => strategy.Execute(() => { runs++; throw new TimeoutException(); }, () => "retry", () => "fatal"));

            // 3 runs are the first attempt plus 2 retries. Retry is raised with attempts 1 and 2,
            // and RetryCompleted is raised once, unsuccessful.
            Assert.Equal(3, runs);
            Assert.Equal(new[] { 1, 2 }, retries);
            Assert.Equal(new[] { false }, completed);
        }

        [Fact]
        public void Execute_returns_the_result_of_a_later_attempt_and_stops_at_once_when_the_handler_says_so()
        {
            int runs = 0;
            var strategy = RetryStrategy.DefaultSqlCeRetryStrategy;
            // The first run sets runs to 1, which is below 2, and throws; the second run sets it
            // to 2 and returns 42.
            Assert.Equal(42, strategy.Execute(() => ++runs < 2 ? throw new InvalidOperationException() : 42, () => "retry", () => "fatal"));
            Assert.Equal(2, runs);

            runs = 0;
            // The Azure default does not retry an InvalidOperationException, so the command runs
            // once and the exception reaches the caller.
            Assert.Throws<InvalidOperationException>(() => RetryStrategy.DefaultSqlAzureRetryStrategy.Execute<int>(() => { runs++; throw new InvalidOperationException(); }, () => "retry", () => "fatal"));
            Assert.Equal(1, runs);
        }

        [Fact]
        public async Task ExecuteAsync_retries_a_command_that_fails_after_it_starts_and_hands_the_failure_to_the_caller()
        {
            var strategy = new RetryStrategy(e => false, 2, TimeSpan.Zero);
            int runs = 0;

            // Task.Yield makes the failure happen after the returned task has started, so the
            // retries have to watch the task rather than a synchronous throw.
            await Assert.ThrowsAsync<TimeoutException>(() => strategy.ExecuteAsync(async () => { await Task.Yield(); runs++; throw new TimeoutException(); }, () => "retry", () => "fatal"));

            Assert.Equal(3, runs);
        }
    }
}
