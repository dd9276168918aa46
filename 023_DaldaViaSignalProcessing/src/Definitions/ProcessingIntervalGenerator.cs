using System.Collections.Generic;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.Operations.Details;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.SignalProcessing.Util;

namespace DaldaVia.SignalProcessing.Definitions
{
   /// <summary>
   /// Leaf track that produces processing intervals for the requested duration; it has no child
   /// definitions to resolve.
   /// </summary>
   public class ProcessingIntervalGenerator : SignalTrack
   {
      public bool LimitUpToNow { get; set; }

      public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
      {
      }

      public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
      {
         // With LimitUpToNow set, the generated intervals are presumably cut at the current time.
         var op = new ProcessingIntervalGeneratorOperation(trackRequest.Priority, trackRequest.CancellationToken, trackRequest.Duration, LimitUpToNow);
         // Registered as a root because nothing upstream feeds it.
         rootOperations.Add(op);
         return op;
      }
   }
}
