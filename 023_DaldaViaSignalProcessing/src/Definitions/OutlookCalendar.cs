/*
 * Leaf track definition with no sources, so ResolveReferences does nothing. BuildOperationTree
 * creates an OutlookCalendarOperation from the track request's duration and the Outlook settings
 * in the request's configuration.
 */
using System.Collections.Generic;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.Operations.Details;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.SignalProcessing.Util;

namespace DaldaVia.SignalProcessing.Definitions
{
   public class OutlookCalendar : SignalTrack
   {
      public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
      {
      }

      public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
      {
         var op = new OutlookCalendarOperation(trackRequest.Priority, trackRequest.CancellationToken, trackRequest.Duration, request.Configuration.LoadPrivateOutlookCalendarItems,
            request.Configuration.ExpandOutlookRecurrences, request.Configuration.AdditionalCalendars, request.Configuration.OutlookPollingLimit);
         // Added to rootOperations because nothing upstream feeds it.
         rootOperations.Add(op);
         return op;
      }
   }
}
