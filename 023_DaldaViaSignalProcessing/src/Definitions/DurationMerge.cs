/*
 * Track definition that, when built, appends a DurationMergeOperation to the chain its Source
 * builds and returns the merge as the new end. Source must be set before either method runs,
 * because both methods call into it directly.
 */
using System;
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
   public class DurationMerge : SignalTrack
   {
      public SignalTrack Source { get; set; }
      public TimeSpan MaximumDistance { get; set; }
      public TimeSpan MinimumDuration { get; set; }

      public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
      {
         Source.ResolveReferences(tracks);
      }

      public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
      {
         var sourceOperation = Source.BuildOperationTree(request, trackRequest, rootOperations);
         // Both spans are passed as set; a definition that leaves them out passes TimeSpan.Zero.
         var op = new DurationMergeOperation(trackRequest.Priority, trackRequest.CancellationToken, MaximumDistance, MinimumDuration);
         sourceOperation.Target = op.SourceReady;
         return op;
      }
   }
}
