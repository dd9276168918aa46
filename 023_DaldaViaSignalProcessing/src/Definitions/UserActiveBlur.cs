/*
 * Runs a source track through a DurationMergeOperation configured from the request. The first span
 * is the configured BreakLength and the second is a fixed one second, unlike the zero spans the
 * keyword reverse lookups pass. The merge operation is returned as this node's head.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions {
    [ContentProperty("Source")]
    public class UserActiveBlur : SignalTrack {
        public SignalTrack Source { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Source.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            var sourceOp = Source.BuildOperationTree(request, trackRequest, rootOperations);

            var mergeOp = new DurationMergeOperation(trackRequest.Priority, trackRequest.CancellationToken, request.Configuration.BreakLength, TimeSpan.FromSeconds(1));

            sourceOp.Target = mergeOp.SourceReady;

            return mergeOp;
        }
    }
}
