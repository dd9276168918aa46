/*
 * Builds a keyword-tree detail over one referenced track, using a lambda that extracts a string
 * property from each signal. SourceSignalTypeName and RelevantPropertyName pick the property. The
 * only pair handled is DurationFileSignal with FilePath; any other pair throws ArgumentException.
 * The reverse lookup filters the same track to signals whose FilePath starts with a requested key
 * and merges what the filter passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.Operations.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions {
    public class RankedKeywordTree : Detail {
        public SignalTrackReference Source { get; set; }

        public string SourceSignalTypeName { get; set; }

        public string RelevantPropertyName { get; set; }

        /// <summary>
        /// Every character of this string becomes a separate split character, so "/\" yields two;
        /// it must be non-null for the FilePath case.
        /// </summary>
        public string SplitCharacter { get; set; }

        public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks) {
            Source.ResolveReferences(tracks);
        }

        public override DetailProcessingOperation BuildOperationTree(ProcessingRequest request, SignalDetailRequest detailRequest, List<ProcessingOperation> rootOperations) {
            var sourceTrack = Source.BuildOperationTree(request, detailRequest, rootOperations);

            LambdaRankedKeywordTreeOperation rankedKeywordTreeOp = null;

            // The source is built above, so an unknown type or property name throws only after
            // that build.
            switch (SourceSignalTypeName) {
                case "DurationFileSignal":
                    switch (RelevantPropertyName) {
                        case "FilePath":
                            // The source must deliver DurationFileSignal instances, since the
                            // lambda casts each signal to that type.
                            rankedKeywordTreeOp = new LambdaRankedKeywordTreeOperation(detailRequest.Priority, detailRequest.CancellationToken, (s) => ((DurationFileSignal)s).FilePath) {
                                SplitCharacters = SplitCharacter.ToCharArray()
                            };
                            break;

                        default:
                            throw new ArgumentException($"unknown relevant property {RelevantPropertyName} on source signal type {SourceSignalTypeName}");
                    }
                    break;

                default:
                    throw new ArgumentException($"unknown source signal type name {SourceSignalTypeName}");
            }

            sourceTrack.Target = rankedKeywordTreeOp.SetSourceReady;

            return rankedKeywordTreeOp;
        }

        public override SignalProcessingOperation BuildReverseLookupOperationTree(ProcessingRequest request, SignalLookupRequest lookupRequest, List<ProcessingOperation> rootOperations) {
            var sourceTrack = Source.BuildOperationTree(request, SignalDetailRequest.CreateFromLookupRequest(lookupRequest), rootOperations);

            Func<SignalBase, bool> filterFunc = null;

            switch (SourceSignalTypeName) {
                case "DurationFileSignal":
                    switch (RelevantPropertyName) {
                        case "FilePath":
                            // The predicate is true when FilePath starts with any key, so the key
                            // "C:\Work" matches "C:\Work\a.txt"; with no keys, Any is false for
                            // every signal. StartsWith(string) compares culture-sensitively, and
                            // the keys are enumerated on each call.
                            filterFunc = (sb) => lookupRequest.Keys.Any(k => ((DurationFileSignal)sb).FilePath.StartsWith(k));
                            break;

                        default:
                            throw new ArgumentException($"unknown relevant property {RelevantPropertyName} on source signal type {SourceSignalTypeName}");
                    }
                    break;

                default:
                    throw new ArgumentException($"unknown source signal type name {SourceSignalTypeName}");
            }

            var mergeOp = new DurationMergeOperation(lookupRequest.Priority, lookupRequest.CancellationToken, TimeSpan.Zero, TimeSpan.Zero);
            var filterOp = new LambdaFilterOperation(lookupRequest.Priority, lookupRequest.CancellationToken, filterFunc);

            // The filter sits between the source and the merge, and the merge is returned; its
            // zero spans match the GlobalKeywords reverse lookup.
            sourceTrack.Target = filterOp.SourceReady;
            filterOp.Target = mergeOp.SourceReady;

            return mergeOp;
        }
    }
}
