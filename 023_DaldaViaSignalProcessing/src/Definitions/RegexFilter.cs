/*
 * Filters a source track with regular expressions applied to a string property picked by TypeName
 * and PropertyName. The only pair handled is FileSystemSignal with FilePath; any other pair throws
 * ArgumentException after the source is already built. The filter operation is wired after the
 * source and returned as this node's head.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions {
    public class RegexFilter : SignalTrack {
        public SignalTrack Source { get; set; }

        /// <summary>
        /// The list starts empty so expressions can be added to it from XAML; with no expressions,
        /// the operation receives an empty regex list.
        /// </summary>
        public RegexFilter() {
            RemoveIfExpressions = new List<string>();
        }

        public List<string> RemoveIfExpressions { get; set; }

        public string TypeName { get; set; }

        public string PropertyName { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Source.ResolveReferences(tracks);
        }

        public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations) {
            var sourceOp = Source.BuildOperationTree(request, trackRequest, rootOperations);

            LambdaRegexFilterOperation regexFilter = null;

            switch (TypeName) {
                case "FileSystemSignal":
                    switch (PropertyName) {
                        case "FilePath":
                            regexFilter = new LambdaRegexFilterOperation(trackRequest.Priority, trackRequest.CancellationToken, (s) => ((FileSystemSignal)s).FilePath) {
                                // Patterns are compiled at tree build, so an invalid pattern
                                // throws ArgumentException from the Regex constructor at that
                                // point; each build creates fresh Regex objects.
                                RemoveIfMatchRegexes = RemoveIfExpressions.Select(s => new Regex(s, RegexOptions.Compiled)).ToList()
                            };
                            break;

                        default:
                            throw new ArgumentException($"unknown property {PropertyName} in type {TypeName}");
                    }

                    break;

                default:
                    throw new ArgumentException($"unknown type name {TypeName}");
            }

            sourceOp.Target = regexFilter.SourceReady;

            return regexFilter;
        }
    }
}
