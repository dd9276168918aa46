/*
 * Defines a pass-through track that hooks a DebugPrintOperation onto its Source's output, handing
 * it the name, sort and request-info options, an optional day and both requests.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions
{
    [ContentProperty("Source")]
    public class DebugPrint : SignalTrack
    {
        public bool Sort { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Parsed with DateTime.TryParse under the current culture; a null or unparsable value
        /// passes null as the day.
        /// </summary>
        public string FilterDay { get; set; }

        public bool PrintRequestInfo { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
        {
            Source.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
        {
            // Building the source first lets its operation's Target point at this operation's
            // SourceReady below. Source must be non-null here and in ResolveReferences.
            var sourceOperation = Source.BuildOperationTree(request, trackRequest, rootOperations);            
            DateTime time;
            DebugPrintOperation operation = null;

            if (DateTime.TryParse(FilterDay, out time))
            {
                operation = new DebugPrintOperation(trackRequest.Priority, trackRequest.CancellationToken, Name, Sort, PrintRequestInfo, time, request, trackRequest);
            }
            else
            {
                operation = new DebugPrintOperation(trackRequest.Priority, trackRequest.CancellationToken, Name, Sort, PrintRequestInfo, null, request, trackRequest);
            }

            sourceOperation.Target = operation.SourceReady;
            return operation;
        }

        public SignalTrack Source { get; set; }
    }
}
