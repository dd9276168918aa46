/*
 * Holds the named track and detail definitions and turns a ProcessingRequest into a graph of
 * operations. ResolveTrackReferences must run first, because it builds the name lookups that
 * BuildInvertedOperationTree reads. BuildInvertedOperationTree walks the track, detail and lookup
 * requests, each group in descending priority. For each requested name it builds the chain, wires
 * the chain's last step to that request's Completed callback, and returns the operations that leaf
 * definitions added as roots. Building starts at the requested outputs, while execution starts at
 * the returned roots.
 */
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.Operations.Details;
using DaldaVia.SignalProcessing.SignalTypes;
using System.Xaml;
using System.Windows.Markup;
using DaldaVia.SignalProcessing.Definitions;
using DaldaVia.SignalProcessing.Util;

namespace DaldaVia.SignalProcessing.Definitions
{
   public class Processing
   {
      public Processing()
      {
         SignalTracks = new List<NamedSignalTrack>();
         Details = new List<NamedDetail>();
      }

      public List<NamedSignalTrack> SignalTracks { get; set; }

      public List<NamedDetail> Details { get; set; }

      public ProcessingOperation[] BuildInvertedOperationTree(ProcessingRequest request)
      {
         var rootOperations = new List<ProcessingOperation>();

         // Higher-priority requests are built first, so their operations become the registered
         // ones that later requests with the same key attach to.
         foreach (var trackRequest in from r in request.TrackRequests
                                      orderby r.Priority descending
                                      select r)
         {
            foreach (var trackName in trackRequest.Names)
            {
               var localTrackRequest = trackRequest;
               var localTrackName = trackName;
               var targetOp = new SignalTrackReferenceOperation(trackRequest.Priority, trackRequest.CancellationToken);
               targetOp.Target = (name, signals) =>
               {
                  // Once a request is cancelled, its Completed is not called.
                  if (localTrackRequest.CancellationToken.IsCancellationRequested)
                     return;
                  Logger.Write(LogLevel.Technical, "Finished SignalTrackRequest '{0}' with {1} signals.", localTrackName, signals.Length);
                  localTrackRequest.Completed(localTrackName, signals);
               };

               SignalProcessingOperation op;
               // If an operation for the same duration, device and name is already registered,
               // this request only adds a receiver to it instead of building the chain again.
               if (!request.TryGetExistingSignalProcessingOperation(
                     trackRequest.Duration, trackRequest.Device, trackName,
                     out op))
               {
                  // A name missing from the lookup throws KeyNotFoundException.
                  op = signalTrackLookup[trackName].Source.BuildOperationTree(request, trackRequest, rootOperations);
                  op.Target = targetOp.TriggerAll;
                  request.AddOperation(trackRequest.Duration, trackRequest.Device, trackName, targetOp);
               }
               else
                  ((SignalTrackReferenceOperation)op).AddReceiver(targetOp);
            }
         }

         foreach (var detailRequest in from r in request.DetailRequests
                                       orderby r.Priority descending
                                       select r)
         {
            foreach (var detailName in detailRequest.Names)
            {
               var localDetailRequest = detailRequest;
               var localDetailName = detailName;
               // Each detail name gets its own chain, though track references inside it may attach
               // to operations already registered.
               detailLookup[detailName].Source.BuildOperationTree(request, detailRequest, rootOperations).Target = (name, detail) =>
               {
                  if (localDetailRequest.CancellationToken.IsCancellationRequested)
                     return;
                  detailRequest.Completed(localDetailName, detail);
               };
            }
         } // foreach (var detailRequest

         foreach (var lRequest in from r in request.LookupRequests
                                  orderby r.Priority descending
                                  select r)
         {
            var localLookupRequest = lRequest;
            var localDetailName = lRequest.DetailName;
            var tree = detailLookup[localDetailName].Source.BuildReverseLookupOperationTree(request, localLookupRequest, rootOperations);
            tree.Target = (op, signals) =>
            {
               if (localLookupRequest.CancellationToken.IsCancellationRequested)
                  return;
               Logger.Write(LogLevel.Technical, "Finished SignalLookupRequest '{0}' with {1} signals.", localDetailName, signals.Length);
               localLookupRequest.Completed(signals);                     
            };
         }


         return rootOperations.ToArray();
      }

      public void ResolveTrackReferences()
      {
         // ToDictionary throws ArgumentException on a duplicate name, so every track name and
         // every detail name must be unique.
         signalTrackLookup = SignalTracks.ToDictionary(x => x.Name, x => x);
         SignalTracks.ForEach(st => st.Source.ResolveReferences(signalTrackLookup));
         detailLookup = Details.ToDictionary(x => x.Name, x => x);
         // Details resolve against the track lookup, so a detail can refer only to named tracks.
         Details.ForEach(d => d.Source.ResolveReferences(signalTrackLookup));
      }

      private Dictionary<string, NamedSignalTrack> signalTrackLookup;
      private Dictionary<string, NamedDetail> detailLookup;
   }
}
