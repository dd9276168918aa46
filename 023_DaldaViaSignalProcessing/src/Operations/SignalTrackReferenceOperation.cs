/*
 * Fans one signal result out to its own Target and to each registered receiver's Target, skipping
 * all of them once its own token is cancelled.
 */
using System.Collections.Generic;
using System.Threading;
using DataModel = DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public class SignalTrackReferenceOperation : SignalProcessingOperation
    {
        public SignalTrackReferenceOperation(Priority priority, CancellationToken cancellationToken)
            : base(priority, cancellationToken)
        {
        }

        /// <summary>
        /// Stays null until AddReceiver creates it, which the null-conditional call in TriggerAll
        /// allows for.
        /// </summary>
        private List<SignalTrackReferenceOperation> Receivers { get; set; }

        public void TriggerAll(ProcessingOperation source, SignalBase[] signals)
        {
            if (!this.CancellationToken.IsCancellationRequested)
            {
                this.Target.Invoke(source, signals);

                // Receivers get the original source as sender, and their own cancellation tokens
                // are not consulted.
                this.Receivers?
                    .ForEach(x => x.Target.Invoke(source, signals));
            }
        }

        public void AddReceiver(SignalTrackReferenceOperation receiver)
        {
            if(this.Receivers == null)
            {
                this.Receivers = new List<SignalTrackReferenceOperation>();
            }

            this.Receivers.Add(receiver);
        }
    }
}
