using System;
using System.Threading;
using DaldaVia.Data.DataModel;

namespace DaldaVia.SignalProcessing
{
    /// <summary>
    /// Request class for signal details.
    /// </summary>
    public class SignalDetailRequest : ProcessingMultiRequestBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignalDetailRequest"/> class.
        /// </summary>
        /// <param name="names">Names of the requested details.</param>
        /// <param name="duration">Time range for which the signals are requested.</param>
        /// <param name="device">The device for which the signals are requested.</param>
        /// <param name="priority">Processing priority.</param>
        /// <param name="token">Cancellation Token.</param>
        /// <param name="completed">The action to be called when the reaction got his result.</param>
        public SignalDetailRequest(string[] names, MultiDuration duration, Guid device, Priority priority, CancellationToken token, Action<string, Details.Detail> completed)
            : base(names, duration, device, priority, token)
        {
            // Completed may be a no-op when the request was derived from a lookup request.
            Completed = completed;
        }

        /// <summary>
        /// Gets the action to be called when the processed detail is returned.
        /// </summary>
        /// <value>The completed.</value>
        public Action<string, Details.Detail> Completed { get; private set; }

        internal static SignalDetailRequest CreateFromLookupRequest(SignalLookupRequest lookupRequest)
        {
            // Reuses the lookup's duration, device, priority and token for one detail name. Its
            // result is discarded through a no-op callback.
            return new SignalDetailRequest(new string[] { lookupRequest.DetailName }, lookupRequest.Duration, lookupRequest.Device, lookupRequest.Priority, lookupRequest.CancellationToken, (a, b) => { });
        }
    }
}
