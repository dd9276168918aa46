/*
 * Unions any number of source tracks: a UnionOperation is sized to Sources.Count, and each
 * source's built output is pointed at its SourceReady.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;

namespace DaldaVia.SignalProcessing.Definitions {
    [ContentProperty("Sources")]
    public class Union : SignalTrack {
        /// <summary>
        /// The list is created up front because it is the XAML content property, so child elements
        /// are appended to it.
        /// </summary>
        public Union() {
            Sources = new List<SignalTrack>();
        }

        public List<SignalTrack> Sources { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Sources.ForEach(s => s.ResolveReferences(tracks));
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            // The count is taken from the same list iterated below, so it equals the number of
            // wired sources; an empty list gives a zero-input union.
            var ret = new UnionOperation(trackRequest.Priority, trackRequest.CancellationToken, Sources.Count);

            Sources.ForEach(s => s.BuildOperationTree(request, trackRequest, rootOperations).Target = ret.SourceReady);

            return ret;
        }
    }
}
