/*
 * Wraps a single source track in a DurationFlattenOperation: the source subtree is built first,
 * its output is pointed at the flatten operation's SourceReady, and the flatten operation is
 * returned as this node's head. ContentProperty lets the source be written as XAML content.
 */
using System.Collections.Generic;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;

namespace DaldaVia.SignalProcessing.Definitions {
    [ContentProperty("Source")]
    public class DurationFlatten : SignalTrack {
        public SignalTrack Source { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Source.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            var sourceOp = Source.BuildOperationTree(request, trackRequest, rootOperations);

            var flattenOp = new DurationFlattenOperation(trackRequest.Priority, trackRequest.CancellationToken);

            sourceOp.Target = flattenOp.SourceReady;

            return flattenOp;
        }
    }
}
