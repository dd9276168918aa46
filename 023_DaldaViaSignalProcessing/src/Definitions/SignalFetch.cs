/*
 * Leaf track definition that, when built, creates a SignalFetchOperation for the request's
 * duration and device and the configured SignalType name. It has no source, so the operation is
 * added to the root operations. It refers to no other tracks, so ResolveReferences does nothing.
 */
using System.Collections.Generic;
using System.Windows.Markup;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.Operations.Details;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.SignalProcessing.Util;

namespace DaldaVia.SignalProcessing.Definitions
{
   public class SignalFetch : SignalTrack
   {
      public string SignalType { get; set; }

      public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
      {
      }

      public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
      {
         var op = new SignalFetchOperation(trackRequest.Priority, trackRequest.CancellationToken, trackRequest.Duration, SignalType, trackRequest.Device);
         rootOperations.Add(op);
         return op;
      }
   }
}
