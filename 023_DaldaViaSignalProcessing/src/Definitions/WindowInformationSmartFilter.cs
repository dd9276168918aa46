/*
 * Track definition that, when built, appends a WindowInformationSmartFilterOperation to the chain
 * its Source builds and returns the filter as the new end. Source must be set before either method
 * runs, because both methods call into it directly.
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
   [ContentProperty("Source")]
   public class WindowInformationSmartFilter : SignalTrack
   {
      public SignalTrack Source { get; set; }
      public int MinDurationSeconds { get; set; }

      public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
      {
         Source.ResolveReferences(tracks);
      }

      public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
      {
         var sourceOperation = Source.BuildOperationTree(request, trackRequest, rootOperations);
         // MinDurationSeconds is passed as whole seconds and is 0 when left unset.
         var op = new WindowInformationSmartFilterOperation(trackRequest.Priority, trackRequest.CancellationToken, MinDurationSeconds);
         sourceOperation.Target = op.SourceReady;
         return op;
      }
   }
}
