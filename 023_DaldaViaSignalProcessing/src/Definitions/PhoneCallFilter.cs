/*
 * Filters phone-call signals by direction and length: the source subtree feeds a
 * LambdaFilterOperation whose predicate checks each PhoneCallSignal against the three exclude
 * flags and the configured MinimumCallLength.
 */
using System.Collections.Generic;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions {
    [ContentProperty("Source")]
    public class PhoneCallFilter : SignalTrack {
        public SignalTrack Source { get; set; }

        public bool ExcludeMissedCalls { get; set; }

        public bool ExcludeIncomingCalls { get; set; }

        public bool ExcludeOutgoingCalls { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Source.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            var sourceOp = Source.BuildOperationTree(request, trackRequest, rootOperations);

            // The predicate is true only when Direction is exactly "Incoming", "Outgoing" or
            // "Missed call", that direction is not excluded, and Duration is at least
            // MinimumCallLength. For example, with a 60-second minimum, a 90-second outgoing call
            // gives true and a 30-second one gives false. Any other direction string gives false.
            // The flags and request.Configuration are read each time the lambda runs, not when it
            // is built, and each signal must be a PhoneCallSignal for the cast.
            var removeOp = new LambdaFilterOperation(trackRequest.Priority, trackRequest.CancellationToken, (s) => {
                var phoneCallSignal = (PhoneCallSignal)s;

                switch (phoneCallSignal.Direction) {
                    case "Incoming":
                        if (!ExcludeIncomingCalls) return phoneCallSignal.Duration >= request.Configuration.MinimumCallLength;
                        break;
                    case "Outgoing":
                        if (!ExcludeOutgoingCalls) return phoneCallSignal.Duration >= request.Configuration.MinimumCallLength;
                        break;
                    case "Missed call":
                        if (!ExcludeMissedCalls) return phoneCallSignal.Duration >= request.Configuration.MinimumCallLength;
                        break;

                }

                return false;
            });

            sourceOp.Target = removeOp.SourceReady;

            return removeOp;
        }
    }
}
