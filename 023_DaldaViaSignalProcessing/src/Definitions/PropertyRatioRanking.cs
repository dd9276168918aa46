/*
 * Detail definition that ranks the signals of one named track by a chosen text property, and
 * answers reverse lookups for the signals whose property matches given keys. The property is
 * chosen by SourceSignalTypeName and, for window signals, by RelevantPropertyName. An unsupported
 * pair throws ArgumentException when the tree is built, not when the definition is loaded. Going
 * forward, the referenced track feeds a LambdaPropertyRatioRankingOperation. In reverse, it feeds
 * a LambdaFilterOperation followed by a DurationMergeOperation. Both directions pick the property
 * the same way, so keys produced by a ranking match in the lookup filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.Operations.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions
{
   public class PropertyRatioRanking : Detail
   {
      public string SourceSignalTypeName { get; set; }
      public string RelevantPropertyName { get; set; }

      public SignalTrackReference Source { get; set; }

      public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
      {
         Source.ResolveReferences(tracks);
      }

      public override DetailProcessingOperation BuildOperationTree(ProcessingRequest request, SignalDetailRequest detailRequest, List<ProcessingOperation> rootOperations)
      {
         var sourceOp = Source.BuildOperationTree(request, detailRequest, rootOperations);
         PropertyRatioRankingOperation op = null;
         // Names are compared exactly, including case; the accepted name "IPConnectSignal" differs
         // in case from the IpConnectSignal type it casts to.
         switch (SourceSignalTypeName)
         {
            case "WindowActiveSignal":
               switch (RelevantPropertyName)
               {
                  case "WindowTitle":
                     // The cast assumes every signal from the source track is a
                     // WindowActiveSignal; any other type throws InvalidCastException.
                     op = new LambdaPropertyRatioRankingOperation(detailRequest.Priority, detailRequest.CancellationToken, s => ((WindowActiveSignal)s).WindowTitle);
                     break;
                  case "FileDescription":
                     // Uses the description-or-product fallback of ExtractProduct rather than a
                     // single property.
                     op = new LambdaPropertyRatioRankingOperation(detailRequest.Priority, detailRequest.CancellationToken, ExtractProduct);
                     break;
                  default:
                     throw new ArgumentException(string.Format("Unknown property {0} on {1}.", RelevantPropertyName, SourceSignalTypeName));
               }
               break;
            case "IPConnectSignal":
               op = new LambdaPropertyRatioRankingOperation(detailRequest.Priority, detailRequest.CancellationToken, s => ((IpConnectSignal)s).RelevantName);
               break;
            case "WifiAvailableSignal":
               op = new LambdaPropertyRatioRankingOperation(detailRequest.Priority, detailRequest.CancellationToken, s => ((WifiAvailableSignal)s).Essid);
               break;
            default:
               throw new ArgumentException(string.Format("Unknown Signal Type {0}.", SourceSignalTypeName));
         }
         sourceOp.Target = op.SetSourceReady;
         return op;
      }

      public override SignalProcessingOperation BuildReverseLookupOperationTree(ProcessingRequest request, SignalLookupRequest lookupRequest, List<ProcessingOperation> rootOperations)
      {
         // Recasting the lookup as a detail request lets the same track-reference builder find and
         // reuse an operation already registered for that duration, device and track.
         var sourceOp = Source.BuildOperationTree(request, SignalDetailRequest.CreateFromLookupRequest(lookupRequest), rootOperations);
         // The set gives constant-time key checks; duplicate keys collapse into one entry.
         var searchedKeys = new HashSet<string>(lookupRequest.Keys);
         LambdaFilterOperation filter = null;
         switch (SourceSignalTypeName)
         {
            case "WindowActiveSignal":
               switch (RelevantPropertyName)
               {
                  case "WindowTitle":
                     filter = new LambdaFilterOperation(lookupRequest.Priority, lookupRequest.CancellationToken, s => searchedKeys.Contains(((WindowActiveSignal)s).WindowTitle));
                     break;
                  case "FileDescription":
                     filter = new LambdaFilterOperation(lookupRequest.Priority, lookupRequest.CancellationToken, s => searchedKeys.Contains(ExtractProduct(s)));
                     break;
                  default:
                     throw new ArgumentException(string.Format("Unknown property {0} on {1}.", RelevantPropertyName, SourceSignalTypeName));
               }
               break;
            case "IPConnectSignal":
               filter = new LambdaFilterOperation(lookupRequest.Priority, lookupRequest.CancellationToken, s => searchedKeys.Contains(((IpConnectSignal)s).RelevantName));
               break;
            case "WifiAvailableSignal":
               filter = new LambdaFilterOperation(lookupRequest.Priority, lookupRequest.CancellationToken, s => searchedKeys.Contains(((WifiAvailableSignal)s).Essid));
               break;
            default:
               throw new ArgumentException(string.Format("Unknown Signal Type {0}.", SourceSignalTypeName));
         }
         var mergeOp = new DurationMergeOperation(lookupRequest.Priority, lookupRequest.CancellationToken, TimeSpan.Zero, TimeSpan.Zero);
         sourceOp.Target = filter.SourceReady;
         filter.Target = mergeOp.SourceReady;
         // The reverse chain ends in the merge rather than the filter, so callers receive the
         // merged output.
         return mergeOp;
      }

      /// <summary>
      /// Picks a name for a window signal: the file description if non-empty, else the product name
      /// if non-empty, else the process name, which may itself be empty. An empty description with
      /// product "Editor" gives "Editor". A signal of another type yields an empty string.
      /// </summary>
      private static string ExtractProduct(SignalBase signal)
      {
         var s = signal as WindowActiveSignal;
         if (s == null)
            return string.Empty;

         if (!string.IsNullOrEmpty(s.FileDescription))
            return s.FileDescription;

         if (!string.IsNullOrEmpty(s.ProductName))
            return s.ProductName;

         return s.ProcessName;
      }
   }
}
