/*
 * Runs a single source track through a point-signal union typed to EmailSentSignal and returns
 * that union as this node's head; the source is built first and wired to the union's SourceReady.
 */
using System.Collections.Generic;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions {
    [ContentProperty("Source")]
    public class EmailSentDistinct : SignalTrack {
        public SignalTrack Source { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Source.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            var sourceOp = Source.BuildOperationTree(request, trackRequest, rootOperations);

            // One input is declared, matching the single source wired below, and
            // EmailSentSignal.ContentEqual is passed in as the comparison for the union's items.
            var distinctOp = new PointSignalUnionOperation<EmailSentSignal>(trackRequest.Priority, trackRequest.CancellationToken, 1, EmailSentSignal.ContentEqual);

            sourceOp.Target = distinctOp.SourceReady;

            return distinctOp;
        }
    }
}
