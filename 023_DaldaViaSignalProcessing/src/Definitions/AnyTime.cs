/*
 * Defines a track with no source: building it creates an AnyTimeOperation with the request's
 * priority and cancellation token and registers it in rootOperations.
 */
using System.Collections.Generic;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions
{
    public class AnyTime : SignalTrack
    {
        /// <summary>
        /// Nothing to resolve, because this track refers to no other tracks.
        /// </summary>
        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
        {
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
        {
            var operation = new AnyTimeOperation(trackRequest.Priority, trackRequest.CancellationToken);
            rootOperations.Add(operation);
            return operation;
        }
    }
}
