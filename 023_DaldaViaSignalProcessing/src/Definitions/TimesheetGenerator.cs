/*
 * Leaf track definition with no sources. When built, it creates a TimesheetGeneratorOperation for
 * the request's duration and adds it to the root operations.
 */
using System.Collections.Generic;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.Operations.Details;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.SignalProcessing.Util;

namespace DaldaVia.SignalProcessing.Definitions
{
   public class TimesheetGenerator : SignalTrack
   {
      public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
      {
      }

      public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
      {

         var op = new TimesheetGeneratorOperation(trackRequest.Priority, trackRequest.CancellationToken, trackRequest.Duration);
         rootOperations.Add(op);
         return op;
      }
   }
}
