using System;
using System.Threading;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing
{
    /// <summary>
    /// Request class for signal tracks.
    /// </summary>
    public class SignalTrackRequest : ProcessingMultiRequestBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignalTrackRequest"/> class.
        /// </summary>
        /// <param name="names">Names of the requested tracks.</param>
        /// <param name="duration">Time range for which the signals are requested.</param>
        /// <param name="device">The device for which the signals are requested.</param>
        /// <param name="priority">Priority of this request.</param>
        /// <param name="token">Cancellation Token.</param>
        /// <param name="completed">The action to be called when the creator got his result.</param>
        public SignalTrackRequest(string[] names, MultiDuration duration, Guid device, Priority priority, CancellationToken token, Action<string, SignalBase[]> completed)
            : base(names, duration, device, priority, token)
        {
            // Completed may be null for per-device clones, so callers must check it before
            // invoking.
            Completed = completed;
        }

        /// <summary>
        /// Gets the on completed callback for this request.
        /// </summary>
        /// <value>The completed.</value>
        public Action<string, SignalBase[]> Completed { get; private set; }

        internal SignalTrackRequest CloneForDevice(Guid deviceUuid)
        {
            // The clone has no callback and shares the Names array and Duration with the source
            // request.
            return new SignalTrackRequest(Names, Duration, deviceUuid, Priority, CancellationToken, null);
        }
    }
}
