/*
 * Track definition that, when built, places a DurationFilterOperation after the chain its Source
 * builds and returns the filter as the new end of the chain. Each optional bound is passed to the
 * operation as it is, including null. Source must be set before ResolveReferences or
 * BuildOperationTree is called.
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
   public class DurationFilter : SignalTrack
   {
      public TimeSpan? MinimumDuration { get; set; }
      public TimeSpan? MaximumDuration { get; set; }
      public SignalTrack Source { get; set; }

      public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
      {
         Source.ResolveReferences(tracks);
      }

      public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
      {
         var sourceOperation = Source.BuildOperationTree(request, trackRequest, rootOperations);
         var op = new DurationFilterOperation(trackRequest.Priority, trackRequest.CancellationToken, MinimumDuration, MaximumDuration);
         // This link is what sends the source's output into the filter; the caller then sets the
         // returned filter's own Target.
         sourceOperation.Target = op.SourceReady;
         return op;
      }
   }
}
