/*
 * Filters a point-signal track against a duration track: both are built, points go to the filter's
 * left input and durations to its right, and the filter operation is returned.
 */
using System.Collections.Generic;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions {
    public class PointsWithinDurationFilter : SignalTrack {
        public SignalTrack Points { get; set; }

        public SignalTrack Durations { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Points.ResolveReferences(tracks);
            Durations.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            var pointsOp = Points.BuildOperationTree(request, trackRequest, rootOperations);
            var durationsOp = Durations.BuildOperationTree(request, trackRequest, rootOperations);

            var filterOp = new PointsWithinDurationFilterOperation(trackRequest.Priority, trackRequest.CancellationToken);

            // Each input has its own setter, so swapping Points and Durations would swap their
            // roles in the filter.
            pointsOp.Target = filterOp.SetLeftReady;
            durationsOp.Target = filterOp.SetRightReady;

            return filterOp;
        }
    }
}
