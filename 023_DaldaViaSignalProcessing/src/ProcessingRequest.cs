using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.Definitions;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.Operations;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing
{
    /// <summary>
    /// Processing request that contains different kinds of named data requests for a specific device.
    /// </summary>
    public class ProcessingRequest
    {
        /// <summary>
        /// Gets the requested track values.
        /// </summary>
        /// <value>The track requests.</value>
        public SignalTrackRequest[] TrackRequests { get; private set; }

        /// <summary>
        /// Gets the requested signal details.
        /// </summary>
        /// <value>The detail requests.</value>
        public SignalDetailRequest[] DetailRequests { get; private set; }

        /// <summary>
        /// Gets the requested signal lookup details.
        /// </summary>
        public SignalLookupRequest[] LookupRequests { get; private set; }

        /// <summary>
        /// Gets all the devices available in the application to provide for context expressions.
        /// </summary>
        /// <value>All devices.</value>
        public Guid[] AllDevices { get; private set; }

        /// <summary>
        /// Gets the configuration settings for the signal processing.
        /// </summary>
        /// <value>The configuration.</value>
        public ProcessingConfiguration Configuration { get; private set; }


        /// <summary>
        /// Durations count as equal when both begin and end match. Identity is not used.
        /// </summary>
        private static readonly IEqualityComparer<IDuration> Comparer = new DurationComparer();

        private Dictionary<int, List<RequestCacheItem>> operationCache = new
            Dictionary<int, List<RequestCacheItem>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingRequest"/> class.
        /// </summary>
        /// <param name="trackRequests">Requested track values.</param>
        /// <param name="detailRequests">Requested signal details.</param>
        /// <param name="lookupRequests">Requested signal detail models.</param>
        /// <param name="allDevices">Devices to be used for context expression evaluation.</param>
        /// <param name="config">Signal processing configuration.</param>
        public ProcessingRequest(SignalTrackRequest[] trackRequests, SignalDetailRequest[] detailRequests, SignalLookupRequest[] lookupRequests, Guid[] allDevices, ProcessingConfiguration config)
        {
            TrackRequests = trackRequests;
            DetailRequests = detailRequests;
            LookupRequests = lookupRequests;
            AllDevices = allDevices;
            Configuration = config;
        }

        /// <summary>
        /// Creates a new per-device copy for this request.
        /// </summary>
        /// <param name="deviceUuid">The device the new processing request shall use.</param>
        public ProcessingRequest CloneForDevice(Guid deviceUuid)
        {
            // The copy shares the same operationCache dictionary, so operations are reused across
            // all per-device clones. The dictionary has no lock, so clones must not be used on
            // parallel threads.
            return new ProcessingRequest(TrackRequests, DetailRequests, LookupRequests, new[] { deviceUuid }, Configuration) { operationCache = operationCache };
        }

        /// <summary>
        /// Tries to get an existing processing operation for the passed parameters.
        /// </summary>
        /// <param name="duration">Duration.</param>
        /// <param name="device">Device.</param>
        /// <param name="name">Name.</param>
        /// <param name="existingOperation">Existing operation.</param>
        /// <returns><c>true</c>, if there is an operation existing to reuse, <c>false</c> otherwise.</returns>
        public bool TryGetExistingSignalProcessingOperation(MultiDuration duration, Guid device, string name, out SignalProcessingOperation existingOperation)
        {
            // The hash covers only the first duration. Colliding entries are told apart by
            // comparing name, device and all durations below.
            int hash = HashProcessingRequest(duration, device, name);
            List<RequestCacheItem> cacheItems = null;
            if (operationCache.TryGetValue(hash, out cacheItems))
            {
                foreach (var req in cacheItems)
                {
                    if (req.Name == name && req.Device == device)
                    {
                        // Reference equality is a shortcut. Otherwise the durations are compared
                        // as sorted lists, so the same ranges in a different order still match.
                        if (ReferenceEquals(req.Duration, duration))
                        {
                            existingOperation = req.Operation;
                            return true;
                        }
                        var cachedDurations = req.Duration.Durations.OrderBy(d => d.BeginTime).ThenBy(d => d.EndTime);
                        var requestedDurations = duration.Durations.OrderBy(d => d.BeginTime).ThenBy(d => d.EndTime);
                        if (Enumerable.SequenceEqual(requestedDurations, cachedDurations, Comparer))
                        {
                            existingOperation = req.Operation;
                            return true;
                        }
                    }
                }
            }
            existingOperation = null;
            return false;
        }

        /// <summary>
        /// Adds a new operation to the list of reusable operations.
        /// </summary>
        /// <param name="duration">Duration.</param>
        /// <param name="device">Device.</param>
        /// <param name="name">Name.</param>
        /// <param name="newRefOp">New ref op.</param>
        public void AddOperation(MultiDuration duration, Guid device, string name, SignalTrackReferenceOperation newRefOp)
        {
            // No duplicate check. A caller should call TryGetExistingSignalProcessingOperation
            // first, or a second entry is added under the same hash.
            int hash = HashProcessingRequest(duration, device, name);
            List<RequestCacheItem> cacheItems = null;
            if (operationCache.TryGetValue(hash, out cacheItems))
            {
                cacheItems.Add(new RequestCacheItem(duration, device, name, newRefOp));
            }
            else
            {
                operationCache.Add(hash, new List<RequestCacheItem>() { new RequestCacheItem(duration, device, name, newRefOp) });
            }
        }

        private static Int32 HashProcessingRequest(MultiDuration duration, Guid device, string name)
        {
            // Throws when the duration list is empty, so every request needs at least one
            // duration.
            IDuration firstDuration = duration.Durations.First();

            // XOR of the parts: swapping equal begin and end hashes, or identical parts, cancel
            // out. This only picks a bucket and is never used as identity.
            return device.GetHashCode() ^ name.GetHashCode()
                   ^ firstDuration.BeginTime.GetHashCode()
                   ^ firstDuration.EndTime.GetHashCode();
        }

        private class RequestCacheItem
        {
            public RequestCacheItem(MultiDuration duration, Guid device, string name, SignalTrackReferenceOperation operation)
            {
                Duration = duration;
                Device = device;
                Name = name;
                Operation = operation;
            }

            public MultiDuration Duration { get; private set; }

            public Guid Device { get; private set; }

            public string Name { get; private set; }

            public SignalTrackReferenceOperation Operation { get; private set; }
        }

        private class DurationComparer : IEqualityComparer<IDuration>
        {
            public bool Equals(IDuration x, IDuration y)
            {
                return (x.BeginTime == y.BeginTime) && (x.EndTime == y.EndTime);
            }

            public int GetHashCode(IDuration obj)
            {
                return obj.BeginTime.GetHashCode() ^ obj.EndTime.GetHashCode();
            }
        }
    }
}
