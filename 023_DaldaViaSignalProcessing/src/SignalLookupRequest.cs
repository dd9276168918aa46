using System;
using System.Linq;
using System.Threading;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing
{
    /// <summary>
    /// Request class for signal lookups.
    /// </summary>
    public class SignalLookupRequest : ProcessingRequestBase
    {
        /// <summary>
        /// Gets the on completed callback for this request.
        /// </summary>
        /// <value>The completed.</value>
        public Action<SignalTypes.SignalBase[]> Completed { get; private set; }

        /// <summary>
        /// Gets the name of the signal detail to be processed.
        /// </summary>
        /// <value>The name of the detail.</value>
        public string DetailName { get; private set; }

        /// <summary>
        /// Gets the lookup keys to be followed.
        /// </summary>
        /// <value>The keys.</value>
        public string[] Keys { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalLookupRequest"/> class.
        /// </summary>
        /// <param name="keys">Lookup keys to be processed.</param>
        /// <param name="duration">Time range for which the signals are requested.</param>
        /// <param name="device">The device for which the signals are requested.</param>
        /// <param name="priority">Priority of this request.</param>
        /// <param name="detailName">Detail name to be processed.</param>
        /// <param name="token">Cancellation Token.</param>
        /// <param name="completed">The action to be called when the creator got his result.</param>
        public SignalLookupRequest(string detailName, string[] keys, MultiDuration duration, Guid device, Priority priority, CancellationToken token, Action<SignalBase[]> completed)
            : base(duration, device, priority, token)
        {
            // Keys is stored by reference and not checked for null or empty.
            DetailName = detailName;
            Keys = keys;
            Completed = completed;
        }
    }
}
