/*
 * Defines a detail fed by three referenced tracks: window-active, file-system and phone-call
 * signals. The forward build wires all three into one GlobalKeywordsOperation and returns it. The
 * reverse lookup wires them into a GlobalKeywordsSignalLookupOperation built from the requested
 * keys and passes its output through a duration merge, which is returned. ResolveReferences
 * forwards the named-track dictionary to all three references.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.Operations.Details;

namespace DaldaVia.SignalProcessing.Definitions {
    public class GlobalKeywords : Detail {
        public SignalTrackReference WindowActiveSignals { get; set; }

        public SignalTrackReference FileSystemSignals { get; set; }

        public SignalTrackReference PhoneCallSignals { get; set; }

        /// <summary>
        /// All three references must be set before this runs; each is resolved against the same
        /// dictionary.
        /// </summary>
        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            WindowActiveSignals.ResolveReferences(tracks);
            FileSystemSignals.ResolveReferences(tracks);
            PhoneCallSignals.ResolveReferences(tracks);
        }

        public override DetailProcessingOperation BuildOperationTree(ProcessingRequest request, SignalDetailRequest detailRequest, List<ProcessingOperation> rootOperations) {
            var windowActiveOp = WindowActiveSignals.BuildOperationTree(request, detailRequest, rootOperations);
            var fileSystemOp = FileSystemSignals.BuildOperationTree(request, detailRequest, rootOperations);
            var phoneCallOp = PhoneCallSignals.BuildOperationTree(request, detailRequest, rootOperations);

            var globalKeywordsOp = new GlobalKeywordsOperation(detailRequest.Priority, detailRequest.CancellationToken);

            windowActiveOp.Target = globalKeywordsOp.SetWindowActiveSignalsReady;
            fileSystemOp.Target = globalKeywordsOp.SetFileSystemSignalsReady;
            phoneCallOp.Target = globalKeywordsOp.SetPhoneCallSignalsReady;

            return globalKeywordsOp;
        }

        public override SignalProcessingOperation BuildReverseLookupOperationTree(ProcessingRequest request, SignalLookupRequest lookupRequest, List<ProcessingOperation> rootOperations) {
            // The lookup request is converted here because the references build from a
            // SignalDetailRequest, the same type the forward path receives.
            var detailRequest = SignalDetailRequest.CreateFromLookupRequest(lookupRequest);

            var windowActiveOp = WindowActiveSignals.BuildOperationTree(request, detailRequest, rootOperations);
            var fileSystemOp = FileSystemSignals.BuildOperationTree(request, detailRequest, rootOperations);
            var phoneCallOp = PhoneCallSignals.BuildOperationTree(request, detailRequest, rootOperations);

            var mergeOp = new DurationMergeOperation(lookupRequest.Priority, lookupRequest.CancellationToken, TimeSpan.Zero, TimeSpan.Zero);

            // The keys are copied into a HashSet when the tree is built, so duplicate keys
            // collapse and later changes to lookupRequest.Keys do not reach this operation.
            var reverseLookupOp = new GlobalKeywordsSignalLookupOperation(lookupRequest.Priority, lookupRequest.CancellationToken, new HashSet<string>(lookupRequest.Keys));

            windowActiveOp.Target = reverseLookupOp.SetWindowActiveSignalsReady;
            fileSystemOp.Target = reverseLookupOp.SetFileSystemSignalsReady;
            phoneCallOp.Target = reverseLookupOp.SetPhoneCallSignalsReady;

            // The lookup operation feeds the merge and the merge is returned, so the caller sees
            // the merged output as this tree's head; both merge spans are zero.
            reverseLookupOp.Target = mergeOp.SourceReady;

            return mergeOp;
        }
    }
}
