/*
 * Track definition that stands for another named track, so that track's chain is built once for
 * each duration, device and name and then shared. Each call returns a new
 * SignalTrackReferenceOperation. If the request already holds an operation for that key, the new
 * one becomes its receiver. Otherwise the named track's chain is built, it ends in the new
 * operation, and that operation is registered. The detail overload does the same for detail
 * requests by making a track request whose callback does nothing.
 */
using System.Collections.Generic;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.Util;

namespace DaldaVia.SignalProcessing.Definitions
{
   public class SignalTrackReference : SignalTrack
   {
      public string SourceName { get; set; }

      /// <summary>
      /// Set by ResolveReferences, which throws KeyNotFoundException for an unknown SourceName; it
      /// stays null until then.
      /// </summary>
      private SignalTrack ActualSource { get; set; }

      public override void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks)
      {
         ActualSource = tracks[SourceName].Source;
      }

      public override SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations)
      {
         var op = new SignalTrackReferenceOperation(trackRequest.Priority, trackRequest.CancellationToken);

         SignalProcessingOperation sourceOp;
         if (request.TryGetExistingSignalProcessingOperation(trackRequest.Duration, trackRequest.Device, SourceName, out sourceOp))
         {
            ((SignalTrackReferenceOperation)sourceOp).AddReceiver(op);
         }
         else
         {
            sourceOp = ActualSource.BuildOperationTree(request, trackRequest, rootOperations);
            sourceOp.Target = op.TriggerAll;
            // The operation registered is the one returned, so later callers with the same key
            // become its receivers.
            request.AddOperation(trackRequest.Duration, trackRequest.Device, SourceName, op);
         }
         return op;
      }

      public SignalTrackReferenceOperation BuildOperationTree(ProcessingRequest request, SignalDetailRequest detailRequest, List<ProcessingOperation> rootOperations)
      {
         SignalProcessingOperation sourceOp;
         if (request.TryGetExistingSignalProcessingOperation(detailRequest.Duration, detailRequest.Device, SourceName, out sourceOp))
         {
            var srcTrackRef = (SignalTrackReferenceOperation)sourceOp;
            var targetOp = new SignalTrackReferenceOperation(detailRequest.Priority, detailRequest.CancellationToken);
            srcTrackRef.AddReceiver(targetOp);
            return targetOp;
         }
         else
         {
            // The empty callback means this internal request reports nothing itself; results reach
            // the detail only through the returned operation.
            var localTrackRequest = new SignalTrackRequest(
                  new[] { this.SourceName },
                  detailRequest.Duration,
                  detailRequest.Device,
                  detailRequest.Priority,
                  detailRequest.CancellationToken,
                  (s, signals) => { });
            sourceOp = ActualSource.BuildOperationTree(request, localTrackRequest, rootOperations);
            var targetOp = new SignalTrackReferenceOperation(localTrackRequest.Priority, localTrackRequest.CancellationToken);
            sourceOp.Target = targetOp.TriggerAll;
            request.AddOperation(localTrackRequest.Duration, localTrackRequest.Device, SourceName, targetOp);
            return targetOp;
         }
      }
   }
}
