/*
 * Abstract base for detail definitions: a detail resolves references against the named-track
 * dictionary, then builds either a forward detail operation tree or a reverse lookup tree whose
 * head is a signal operation.
 */
using System.Collections.Generic;

using DaldaVia.SignalProcessing.Operations;

namespace DaldaVia.SignalProcessing.Definitions {
    public abstract class Detail {
        public abstract void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks);

        public abstract DetailProcessingOperation BuildOperationTree(ProcessingRequest request, SignalDetailRequest detailRequest, List<ProcessingOperation> rootOperations);

        public abstract SignalProcessingOperation BuildReverseLookupOperationTree(ProcessingRequest request, SignalLookupRequest lookupRequest, List<ProcessingOperation> rootOperations);
    }
}
