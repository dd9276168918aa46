/*
 * Event data telling RetryCompleted subscribers whether a retried operation ended in success or
 * failure.
 */
using System;

namespace DaldaVia.Common.Database
{
    public class RetryCompletedEventArgs : EventArgs
    {
        public RetryCompletedEventArgs(bool successful)
        {
            Successful = successful;
        }

        public bool Successful { get; private set; }
    }
}
