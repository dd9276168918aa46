/*
 * Defines a track that keeps only those calendar signals from its Source that match the all-day
 * flags, by chaining a LambdaFilterOperation after the operation tree that Source builds. Source
 * must be set before ResolveReferences or BuildOperationTree is called.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions
{
    [ContentProperty("Source")]
    public class CalendarFilter : SignalTrack
    {
        public SignalTrack Source { get; set; }

        public bool ExcludeAllDayEvents { get; set; }

        public bool ExcludeNonAllDayEvents { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
        {
            Source.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
        {
            // With neither flag set every signal passes and with both set none does. With one flag
            // set only the other kind passes; for example, ExcludeAllDayEvents alone keeps signals
            // whose AllDayEvent is false.
            Func<CalendarSignal, bool> filterCriteria = s => true;
            if (ExcludeAllDayEvents && ExcludeNonAllDayEvents)
            {
                filterCriteria = s => false;
            }
            else if (ExcludeAllDayEvents)
            {
                filterCriteria = s => !s.AllDayEvent;
            }
            else if (ExcludeNonAllDayEvents)
            {
                filterCriteria = s => s.AllDayEvent;
            }

            // The source subtree is built first and its output is routed into the filter by
            // assigning Target. The cast requires Source to emit CalendarSignal instances, or it
            // throws InvalidCastException.
            var sourceOperation = Source.BuildOperationTree(request, trackRequest, rootOperations);
            var operation = new LambdaFilterOperation(trackRequest.Priority, trackRequest.CancellationToken, s => filterCriteria((CalendarSignal)s));
            sourceOperation.Target = operation.SourceReady;
            return operation;
        }
    }
}
