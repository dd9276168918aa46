using System;
using System.Threading;
using DaldaVia.Data.DataModel;

namespace DaldaVia.SignalProcessing
{
    /// <summary>
    /// Abstract base class for processing requests.
    /// </summary>
    public abstract class ProcessingRequestBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingRequestBase"/> class.
        /// </summary>
        /// <param name="duration">Duration of the request.</param>
        /// <param name="device">Device from which the data shall originate.</param>
        /// <param name="priority">Priority of this request.</param>
        /// <param name="token">Cancellation Token of this request.</param>
        public ProcessingRequestBase(MultiDuration duration, Guid device, Priority priority, CancellationToken token)
        {
            Duration = duration;
            Device = device;
            // A higher Priority value runs earlier, because ProcessingManager enqueues groups in
            // descending priority.
            this.Priority = priority;
            // Checked only when an operation is taken from the backlog. An operation that is
            // already running is not stopped here.
            CancellationToken = token;
        }

        /// <summary>
        /// Gets the requested duration for the data.
        /// </summary>
        /// <value>The duration.</value>
        public MultiDuration Duration { get; private set; }

        /// <summary>
        /// Gets the requested device for the data.
        /// </summary>
        /// <value>The device.</value>
        public Guid Device { get; private set; }

        /// <summary>
        /// Gets the request priority. The higher the value, the earlier the processing will happen.
        /// </summary>
        /// <value>The priority.</value>
        public Priority Priority { get; private set; }

        /// <summary>
        /// Gets the cancellation token for the asynchronous task possibly related to this request.
        /// </summary>
        /// <value>The cancellation token.</value>
        public CancellationToken CancellationToken { get; private set; }
    }
}
