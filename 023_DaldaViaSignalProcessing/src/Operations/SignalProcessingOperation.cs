/*
 * Adds the Target callback through which an operation hands its resulting signals, with a sender,
 * to the next stage.
 */
using System;
using System.Threading;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public abstract class SignalProcessingOperation : ProcessingOperation
    {
        public SignalProcessingOperation(Priority priority, CancellationToken cancellationToken)
            : base(priority, cancellationToken)
        {
        }

        public Action<ProcessingOperation, SignalBase[]> Target { get; set; }
    }
}
