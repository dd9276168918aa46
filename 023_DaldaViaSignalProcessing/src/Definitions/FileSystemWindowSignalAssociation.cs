/*
 * Associates file-system signals with window signals by building both source tracks and feeding
 * them into a FileSystemPointToDurationOperation through two separate inputs, then returning that
 * operation.
 */
using System.Collections.Generic;

using DaldaVia.SignalProcessing.Operations;

namespace DaldaVia.SignalProcessing.Definitions {
    public class FileSystemWindowSignalAssociation : SignalTrack {
        public SignalTrack FileSystemSignals { get; set; }

        public SignalTrack WindowSignals { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            FileSystemSignals.ResolveReferences(tracks);
            WindowSignals.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            var fileSystemOp = FileSystemSignals.BuildOperationTree(request, trackRequest, rootOperations);
            var durationOp = WindowSignals.BuildOperationTree(request, trackRequest, rootOperations);

            var associationOp = new FileSystemPointToDurationOperation(trackRequest.Priority, trackRequest.CancellationToken);

            // Each input has its own setter: the file-system track goes to the file-system setter
            // and the window track to the duration setter, so swapping the two properties swaps
            // their roles.
            fileSystemOp.Target = associationOp.SetFileSystemSignalsReady;
            durationOp.Target = associationOp.SetDurationSignalsReady;

            return associationOp;
        }
    }
}
