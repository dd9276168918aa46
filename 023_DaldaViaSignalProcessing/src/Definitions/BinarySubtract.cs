/*
 * Builds both child tracks and feeds them into a SubtractOperation through separate left and right
 * inputs, then returns that operation as this node's head.
 */
using System.Collections.Generic;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;

namespace DaldaVia.SignalProcessing.Definitions {
    public class BinarySubtract : SignalTrack {
        public SignalTrack Left { get; set; }
        public SignalTrack Right { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Left.ResolveReferences(tracks);
            Right.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            var leftOperation = Left.BuildOperationTree(request, trackRequest, rootOperations);
            var rightOperation = Right.BuildOperationTree(request, trackRequest, rootOperations);

            var subtractOperation = new SubtractOperation(trackRequest.Priority, trackRequest.CancellationToken, 1);

            // Unlike BinaryAnd and BinaryOr, the two sides go to distinct setters, so swapping
            // Left and Right swaps the operands' roles in the subtraction.
            leftOperation.Target = subtractOperation.LeftSourceReady;
            rightOperation.Target = subtractOperation.RightSourceReady;

            return subtractOperation;
        }
    }
}
