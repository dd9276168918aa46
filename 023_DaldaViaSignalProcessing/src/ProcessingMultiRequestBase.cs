using System;
using DaldaVia.Data.DataModel;

namespace DaldaVia.SignalProcessing
{
    /// <summary>
    /// Base class for multi-name processing requests.
    /// </summary>
    public abstract class ProcessingMultiRequestBase : ProcessingRequestBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingMultiRequestBase"/> class.
        /// </summary>
        /// <param name="names">Names of the requested signal details.</param>
        /// <param name="duration">Requested duration.</param>
        /// <param name="device">Requested device.</param>
        /// <param name="priority">Request priority.</param>
        /// <param name="token">Cancellation Token.</param>
        public ProcessingMultiRequestBase(string[] names, MultiDuration duration, Guid device, Priority priority, System.Threading.CancellationToken token)
            : base(duration, device, priority, token)
        {
            // The names array is stored by reference.
            Names = names;
        }

        /// <summary>
        /// Gets the requested signal details names.
        /// </summary>
        /// <value>The names.</value>
        public string[] Names { get; private set; }
    }
}
