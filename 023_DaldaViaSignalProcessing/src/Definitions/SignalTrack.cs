/*
 * Base of every track definition. ResolveReferences binds names to other definitions, and
 * BuildOperationTree creates the definition's operations and returns the last one so the caller
 * can set its Target.
 */
using System.Collections.Generic;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.Definitions;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Definitions
{
   public abstract class SignalTrack
   {
      public abstract void ResolveReferences(Dictionary<string, NamedSignalTrack> tracks);
      public abstract SignalProcessingOperation BuildOperationTree(ProcessingRequest request, SignalTrackRequest trackRequest, List<ProcessingOperation> rootOperations);
   }
}
