/*
 * Builds one copy of the Source subtree per device in the request and feeds every copy into a
 * single merge operation chosen by MergeOperation. Each copy is built from request and
 * track-request clones for its own device. The merge operation is sized to the device count and is
 * returned as this node's head. ContentProperty lets Source be written as the element's XAML
 * content.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;

namespace DaldaVia.SignalProcessing.Definitions {
    [ContentProperty("Source")]
    public class AllDevices : SignalTrack {
        public MergeOperation MergeOperation { get; set; }

        public SignalTrack Source { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Source.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            MultiSourceOperation mergeOp = null;

            // Only Or and Union are handled; any other MergeOperation value throws
            // NotImplementedException before any source is built.
            switch (MergeOperation) {
                case MergeOperation.Or:
                    mergeOp = new OrOperation(trackRequest.Priority, trackRequest.CancellationToken, request.AllDevices.Length);
                    break;

                case MergeOperation.Union:
                    mergeOp = new UnionOperation(trackRequest.Priority, trackRequest.CancellationToken, request.AllDevices.Length);
                    break;

                default:
                    throw new NotImplementedException();
            }

            // With three devices, Source is built three times and all three outputs target the
            // same SourceReady; with no devices the merge gets zero inputs.
            foreach (var device in request.AllDevices) {
                var sourceOp = Source.BuildOperationTree(request.CloneForDevice(device), trackRequest.CloneForDevice(device), rootOperations);

                sourceOp.Target = mergeOp.SourceReady;
            }

            return mergeOp;
        }
    }
}
