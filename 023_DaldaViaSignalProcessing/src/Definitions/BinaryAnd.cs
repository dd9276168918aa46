/*
 * Combines two child tracks with an AndOperation: both children are built first, then each child's
 * output is pointed at the same SourceReady input of the new operation, which is returned as this
 * node's head.
 */
using System.Collections.Generic;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;

namespace DaldaVia.SignalProcessing.Definitions {
    public class BinaryAnd : SignalTrack {
        public SignalTrack Left { get; set; }
        public SignalTrack Right { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Left.ResolveReferences(tracks);
            Right.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            var leftOperation = Left.BuildOperationTree(request, trackRequest, rootOperations);
            var rightOperation = Right.BuildOperationTree(request, trackRequest, rootOperations);

            // The 2 matches the number of children wired to SourceReady below, as the other
            // definitions pass their wired source count.
            var andOperation = new AndOperation(trackRequest.Priority, trackRequest.CancellationToken, 2);

            leftOperation.Target = andOperation.SourceReady;
            rightOperation.Target = andOperation.SourceReady;

            return andOperation;
        }
    }
}
