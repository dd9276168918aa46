/*
 * Event data for a retry: Attempt is the 1-based retry number about to run, and TotalAttempts is
 * the strategy's retry limit.
 */
using System;

namespace DaldaVia.Common.Database
{
    public class RetryEventArgs : EventArgs
    {
        public RetryEventArgs(int attempt,int totalAttempts)
        {
            Attempt = attempt;
            TotalAttempts = totalAttempts;
        }

        public int Attempt { get; private set; }

        public int TotalAttempts { get; private set; }
    }
}
