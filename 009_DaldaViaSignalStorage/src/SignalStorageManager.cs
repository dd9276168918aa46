/*
 * Stores activity signals as chunk records through a client DataContext and reads them back. Store
 * resolves each signal's lineage to a device, groups finalized signals by device, entity and the
 * hour of their end time into chunks that it merges or creates, and hands the rest to
 * HandleNonFinalized, which overwrites one open chunk per device and entity; all of this runs in
 * one database transaction. Load answers range queries from the in-memory chunkCache under
 * chunkLock whenever PrefetchBeginTime is set, and from a chunk query otherwise, then keeps only
 * signals inside the requested durations. RemoveSignalsWithinRange deletes or rewrites chunks for
 * one device and entity, and RemoveAllSignalData clears a whole user account in batches inside its
 * own transaction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Signals;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.SignalStorage
{
    public partial class SignalStorageManager
    {
        /// <summary>
        /// Guards chunkCache; Load holds the read lock for its whole cache lookup, including
        /// materializing the result.
        /// </summary>
        private ReaderWriterLockSlim chunkLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Chunk snapshots that Load reads instead of the database whenever PrefetchBeginTime is
        /// not null.
        /// </summary>
        private List<SimpleChunk> chunkCache = new List<SimpleChunk>();
        /// <summary>
        /// Keyed by Guid; ClearCache empties only this dictionary and leaves chunkCache untouched.
        /// </summary>
        private ConcurrentDictionary<Guid, IEnumerable<EntityObject>> signalCache = new ConcurrentDictionary<Guid, IEnumerable<EntityObject>>();
        public SignalStorageManager(DataContext dataContext)
        {
            // Only a client data context is accepted; any other type fails here, before any state
            // is assigned.
            if (dataContext.DataContextType != DataContextType.Client)
            {
                throw new ArgumentException("Provided data context is not of type client.", "dataContext");
            }
            this.DataContext = dataContext;
            // The Chunk entity and Content property ids are resolved once from the model and kept
            // for the lifetime of the manager.
            this.ContentPropertyUuid = this.DataContext.Model.Entities["Chunk"].Properties["Content"].ElementGuid;
            this.ChunkEntityUuid = this.DataContext.Model.Entities["Chunk"].ElementGuid;
        }

        /// <summary>
        /// Passing exactly these two bounds to RemoveSignalsWithinRange selects its
        /// delete-everything branch, which also removes the open chunk.
        /// </summary>
        public static readonly DateTime SignalDateMinValue = new DateTime(1900, 1, 1, 0, 0, 0);
        public static readonly DateTime SignalDateMaxValue = new DateTime(3000, 1, 1, 0, 0, 0);
        public DataContext DataContext { get; private set; }
        /// <summary>
        /// A non-null value switches Load from database queries to chunkCache.
        /// </summary>
        public DateTime? PrefetchBeginTime { get; private set; }
        public DateTime? PrefetchEndTime { get; private set; }
        private Guid ContentPropertyUuid { get; set; }
        private Guid ChunkEntityUuid { get; set; }

        public void ClearCache()
        {
            this.signalCache.Clear();
        }

        public void Store(IEnumerable<EntityObject> signals)
        {
            try
            {
                // Deferred query: it is re-evaluated each time it is enumerated in the loops
                // below.
                IEnumerable<EntityObject> finalized = signals.Where(s => (bool)s.GetMember("Finalized"));
                IEnumerable<Guid> lineages = signals.Select(s => s.RelationIdentifiers["Lineage"].Value).Distinct();
                Dictionary<Guid, Guid> lineageDevices = new Dictionary<Guid, Guid>();
                // Every lineage is looked up before the transaction begins; one missing lineage
                // aborts the whole call with no chunk written.
                foreach (Guid lineageUuid in lineages)
                {
                    QueryParameter[] ps = new QueryParameter[]
                        {
                            new QueryParameter("@LineageUuid", lineageUuid)
                        };
                    EntityObject lineage = this.DataContext.SelectSingle("From L In SignalLineage Where L.SignalLineageUuid = @LineageUuid Select L", ps);
                    if (lineage == null)
                    {
                        throw new ArgumentException("Tried to store signal without existing corresponding lineage.");
                    }
                    lineageDevices[lineageUuid] = lineage.RelationIdentifiers["Device"].Value;
                }
                IEnumerable<ModelEntityBase> entities = signals.Select(s => s.Entity).Distinct();
                // Chunk keys are each finalized signal's end time cut down to the hour, so a
                // duration from 13:50 to 14:10 goes to the 14:00–15:00 chunk. These keys are
                // collected across all devices and entities, so many combinations below find no
                // signals.
                IEnumerable<DateTime> beginTimes = finalized.Select(s => SignalStorageManager.GetEndTime(s)).Select(s => new DateTime(s.Year, s.Month, s.Day, s.Hour, 0, 0)).Distinct();
                this.DataContext.DbClient.BeginTransaction();
                foreach (Guid device in lineageDevices.Values.Distinct())
                {
                    foreach (ModelEntityBase entity in entities)
                    {
                        foreach (DateTime chunkBeginTime in beginTimes)
                        {
                            DateTime chunkEndTime = chunkBeginTime.AddHours(1);
                            // Picks the finalized signals of this entity whose lineage maps to
                            // this device and whose end time falls in this hour.
                            IEnumerable<EntityObject> chunkSignals = finalized.Where(s => s.Entity.Equals(entity) && device.Equals(lineageDevices[s.RelationIdentifiers["Lineage"].Value])).Where(s => SignalStorageManager.BelongsToChunk(chunkBeginTime, SignalStorageManager.GetEndTime(s)));
                            if (chunkSignals.Count() > 0)
                            {
                                List<QueryParameter> chunkPs = new QueryParameter[]
                                {
                                    new QueryParameter("@EntityUuid", entity.ElementGuid),
                                    new QueryParameter("@DeviceUuid", device),
                                    new QueryParameter("@LogicalBeginTime", chunkBeginTime),
                                    new QueryParameter("@LogicalEndTime", chunkEndTime)
                                }.ToList();
                                // An existing chunk is matched on its logical hour bounds plus
                                // entity and device, so each combination keeps at most one chunk
                                // per hour.
                                IChunk existingChunk = this.DataContext.SelectSingle("From C In Chunk Where C.LogicalBeginTime = @LogicalBeginTime And C.LogicalEndTime = @LogicalEndTime And C.Entity.EntityUuid = @EntityUuid And C.Device.DeviceUuid = @DeviceUuid Select C", chunkPs) as IChunk;
                                if (existingChunk != null)
                                {
                                    List<EntityObject> content = new List<EntityObject>();
                                    content.AddRange(chunkSignals);
                                    IEnumerable<EntityObject> existingContent = existingChunk.Content;
                                    if (existingContent != null)
                                    {
                                        // A signal already in the chunk makes the whole Store fail
                                        // and roll back instead of storing it twice.
                                        if (existingContent.Intersect(content).Count() > 0)
                                        {
                                            throw new ArgumentException("Trying to store already stored signal");
                                        }
                                        content.AddRange(existingContent);
                                    }
                                    existingChunk.Content = content;
                                    // BeginTime and EndTime hold the real span of the content and
                                    // can start before LogicalBeginTime, as in the 13:50 example;
                                    // Load filters on these fields, not on the logical ones.
                                    existingChunk.BeginTime = content.Min(s => SignalStorageManager.GetBeginTime(s));
                                    existingChunk.EndTime = content.Max(s => SignalStorageManager.GetEndTime(s));
                                    this.DataContext.SaveObject(existingChunk as EntityObject);
                                }
                                else
                                {
                                    // No chunk exists for this hour, so a new one is created from
                                    // SYS_Chunk with the hour as its logical bounds.
                                    IChunk newChunk = this.DataContext.Model.Entities["SYS_Chunk"].CreateEntityObject<IChunk>();
                                    newChunk.Content = chunkSignals;
                                    newChunk.LogicalBeginTime = chunkBeginTime;
                                    newChunk.LogicalEndTime = chunkEndTime;
                                    newChunk.BeginTime = chunkSignals.Min(s => SignalStorageManager.GetBeginTime(s));
                                    newChunk.EndTime = chunkSignals.Max(s => SignalStorageManager.GetEndTime(s));
                                    (newChunk as EntityObject).RelationIdentifiers["Device"] = device;
                                    QueryParameter[] ps = new QueryParameter[]
                                    {
                                        new QueryParameter("@EntityUuid", entity.ElementGuid)
                                    };
                                    // The entity relation is set from the Entity record found by
                                    // the model element's Guid.
                                    EntityObject ent = this.DataContext.SelectSingle("From E In Entity Where E.EntityUuid = @EntityUuid Select E", ps);
                                    newChunk.Entity = ent;
                                    this.DataContext.SaveObject(newChunk as EntityObject);
                                }
                            }
                        }
                        // Runs for every device and entity pair found in this call, even when the
                        // filter is empty, so the open chunk always reflects exactly the
                        // non-finalized signals of the latest Store call.
                        HandleNonFinalized(signals.Where(s => !(bool)s.GetMember("Finalized") && s.Entity.Equals(entity) && device.Equals(lineageDevices[s.RelationIdentifiers["Lineage"].Value])), entity, device);
                    }
                }
                this.DataContext.DbClient.TryCommitTransaction();
            }
            catch (Exception)
            {
                // Any failure, including the duplicate and missing-lineage exceptions, undoes all
                // chunk writes of this call before rethrowing.
                this.DataContext.DbClient.TryRollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Compares the calendar fields down to the hour and ignores minutes and seconds, matching
        /// the truncation used to build the chunk keys; 14:00 with 14:59:59 is true, 14:00 with
        /// 15:00 is false.
        /// </summary>
        private static bool BelongsToChunk(DateTime chunkBegin, DateTime endTime)
        {
            return chunkBegin.Year == endTime.Year
                && chunkBegin.Month == endTime.Month
                && chunkBegin.Day == endTime.Day
                && chunkBegin.Hour == endTime.Hour;
        }

        /// <summary>
        /// Clears the user's Salt and BlobEncryptionKey, deletes all chunks of the user's devices,
        /// deprecates those devices and saves the user, all in one transaction that is rolled back
        /// on any failure.
        /// </summary>
        internal static void RemoveAllSignalData(DataContext dc, Guid userAccountUuid, Action<int, int> progressCallback)
        {
            int processed;
            int progressUpdateBatchSize;
            int totalChunks;
            // The transaction starts before the try, so the rollback below covers every step from
            // the user lookup onward.
            dc.DbClient.BeginTransaction();
            try
            {
                QueryParameter[] ps = new QueryParameter[]
                {
                    new QueryParameter("@UserAccountUuid", userAccountUuid)
                };
                dynamic user = dc.SelectSingle("From U In UserAccount Where U.UserAccountUuid = @UserAccountUuid Select U", ps);
                if (user == null)
                {
                    // An unknown user id ends the call before anything is changed.
                    throw new Exception(string.Format("Could not get user for id {0}.", userAccountUuid));
                }
                user.Salt = null;
                user.BlobEncryptionKey = null;
                // The total is counted once at the start and serves both as the progress
                // denominator and as the loop's stopping point.
                totalChunks = Convert.ToInt32(((dynamic)dc.SelectSingle("From C In Chunk Where C.Device.UserAccount.UserAccountUuid = @UserAccountUuid Select New With { .Cnt = Count() }", ps)).Cnt);
                bool keepChecking = true;
                // Chunks are fetched at most 200 at a time, and progress is reported every 25
                // deletions.
                int take = 200;
                progressUpdateBatchSize = 25;
                processed = 0;
                // Progress is first reported as zero of the total before any deletion happens.
                progressCallback(processed, totalChunks);
                while (keepChecking)
                {
                    List<EntityObject> chunks = dc.SelectTop("From C In Chunk Where C.Device.UserAccount.UserAccountUuid = @UserAccountUuid Select C With (VersionInfoOnly)", take, ps).ToList();
                    chunks.ForEach(c =>
                    {
                        dc.DeleteObject(c);
                        // With 430 chunks, progress is reported at 25, 50 and so on up to 425; 430
                        // itself is not a multiple of 25, so this loop does not report it.
                        if (++processed % progressUpdateBatchSize == 0)
                        {
                            progressCallback(processed, totalChunks);
                        }
                    });
                    // The loop ends once the processed count reaches the initial total or a pass
                    // returns no chunks.
                    keepChecking = processed < totalChunks && chunks.Count > 0;
                }
                foreach (EntityObject device in dc.Select("From D In Device Where D.UserAccount.UserAccountUuid = @UserAccountUuid Select D", ps))
                {
                    dc.DbClient.DeprecateDevice(device.ObjectUuid);
                }
                // The user is saved last, after the key fields were cleared above.
                dc.SaveObject(user);
                dc.DbClient.TryCommitTransaction();
            }
            catch (Exception)
            {
                dc.DbClient.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Durations start at BeginTime and point signals at EventTime; any other signal type
        /// throws.
        /// </summary>
        private static DateTime GetBeginTime(EntityObject signal)
        {
            if (signal is IDuration)
            {
                return (DateTime)signal.GetMember("BeginTime", true);
            }
            else if (signal is IPointSignal)
            {
                return (DateTime)signal.GetMember("EventTime", true);
            }
            else
            {
                throw new ArgumentException("Passed signal is neither IDuration nor IPointSignal");
            }
        }

        /// <summary>
        /// Point signals use EventTime here as well, so their begin and end times are equal and a
        /// point signal is an interval of zero length.
        /// </summary>
        private static DateTime GetEndTime(EntityObject signal)
        {
            if (signal is IDuration)
            {
                return (DateTime)signal.GetMember("EndTime", true);
            }
            else if (signal is IPointSignal)
            {
                return (DateTime)signal.GetMember("EventTime", true);
            }
            else
            {
                throw new ArgumentException("Passed signal is neither IDuration nor IPointSignal");
            }
        }

        /// <summary>
        /// Returns the signals of one entity, optionally of one device, that intersect the given
        /// durations, using the chunk cache when prefetched and a database query otherwise.
        /// </summary>
        private IEnumerable<EntityObject> Load(MultiDuration duration, Guid entityUuid, Guid? deviceUuid = null)
        {
            if (!duration.Flat)
            {
                // A non-flat argument is copied and the copy is flattened, so the caller's
                // MultiDuration is left unchanged.
                MultiDuration flat = new MultiDuration(duration.Durations);
                flat.Flatten();
                duration = flat; 
            }
            //cache hit?
            if (PrefetchBeginTime != null)
            {
                this.chunkLock.EnterReadLock();
                try
                {
                    var filter = this.chunkCache.Where(c =>  c.EntityUuid == entityUuid);
                    
                    if (deviceUuid.HasValue)
                    {
                        filter = filter.Where(c => c.DeviceUuid == deviceUuid);
                    }

                    // The overlap test is inclusive: a chunk ending at 9:00 matches a duration
                    // beginning at 9:00.
                    if (duration.Durations.Count() == 1)
                    {
                        filter = filter.Where(c => c.BeginTime <= duration.Durations.Single().EndTime && c.EndTime >= duration.Durations.Single().BeginTime).ToList();
                    }
                    else
                    {
                        // Builds an OR of one overlap test per duration, starting from false; with
                        // durations 8:00–9:00 and 12:00–13:00, a chunk from 12:30 to 12:45 passes
                        // through the second test.
                        var flagFunc = duration.Durations.Aggregate(new Func<SimpleChunk, bool>(c => false), 
                        (acc, d) => new Func<SimpleChunk, bool>((c) => { return acc(c) || (c.BeginTime <= d.EndTime && c.EndTime >= d.BeginTime); }));
                        
                        filter = filter.Where(flagFunc).ToList();
                    }

                    // The result is materialized before the read lock is released, and chunks with
                    // no related data are skipped. Each signal is checked again because an
                    // overlapping chunk can hold signals outside the durations.
                    return filter
                        .Select(c => GetRelatedData(c))
                        .Where(c => c != null)
                        .SelectMany(c => c)
                        .Where(s => duration.Intersects(GetBeginTime(s), GetEndTime(s)))
                        .ToList();
                }
                finally
                {
                    this.chunkLock.ExitReadLock();
                }
            }
            else
            {
                string predicate = null;

                ICollection <QueryParameter> fltPs = new List<QueryParameter>();
                // Fills predicate and its parameters with an overlap condition on the chunk's
                // actual BeginTime and EndTime for the flattened durations.
                MultiDurationExtensions.BuildMultiDurationPredicate(ref predicate, ref fltPs, duration, "C.BeginTime", "C.EndTime");

                var ps = new List<QueryParameter>(fltPs);
                string entityFilter = "C.Entity.EntityUuid = @EntityUuid";
                ps.Add(new QueryParameter("@EntityUuid", entityUuid));
                if (deviceUuid.HasValue)
                {
                    entityFilter += " And C.Device.DeviceUuid = @DeviceUuid";
                    ps.Add(new QueryParameter("@DeviceUuid", deviceUuid));
                }


                // Chunks without content, such as an open chunk emptied by HandleNonFinalized, are
                // skipped, and the per-signal filter drops signals outside the durations. Unlike
                // the cache path, this chain is left unmaterialized and runs when the caller
                // enumerates it.
                return this.DataContext.Select(String.Concat("From C In Chunk.Include(\"Device\") Where ", predicate, " And ", entityFilter, " Select C"), ps).Cast<IChunk>()
                    .Where(c => c.Content != null)
                    .SelectMany(c => c.Content)
                    .Where(s => duration.Intersects(GetBeginTime(s), GetEndTime(s)));
            }    
        }

        /// <summary>
        /// Resolves the entity name to its model element Guid and delegates to the Guid overload.
        /// </summary>
        public IEnumerable<EntityObject> Load(MultiDuration duration, string entityName, Guid? deviceUuid = null)
        {
            return Load(duration, this.DataContext.Model.Entities[entityName].ElementGuid, deviceUuid);
        }

        public void RemoveSignalsWithinRange(DateTime beginTime, DateTime endTime, Guid deviceUuid, Guid entityUuid)
        {
            QueryParameter[] ps = new QueryParameter[]
            {
                new QueryParameter("@BeginTime", beginTime),
                new QueryParameter("@EndTime", endTime),
                new QueryParameter("@DeviceUuid", deviceUuid),
                new QueryParameter("@EntityUuid", entityUuid)
            };
            //fully-encapsulated chunks, remove
            if (beginTime == SignalDateMinValue && endTime == SignalDateMaxValue)
            {
                // All chunks of this device and entity are deleted, including the open chunk of
                // non-finalized signals.
                this.DataContext.Select("From C In Chunk Where C.Device.DeviceUuid = @DeviceUuid And C.Entity.EntityUuid = @EntityUuid Select C With (VersionInfoOnly)", ps).ToList().ForEach(c =>
                    this.DataContext.DeleteObject(c)
                    );
            }
            else
            {
                // Deletes chunks whose actual span lies wholly inside the range; the open chunk is
                // excluded because its logical begin is 3000-01-01.
                this.DataContext.Select("From C In Chunk Where C.Device.DeviceUuid = @DeviceUuid And C.Entity.EntityUuid = @EntityUuid And C.BeginTime >= @BeginTime And C.EndTime <= @EndTime And C.LogicalBeginTime <> #3000-01-01 00:00:00# Select C With (VersionInfoOnly)", ps).ToList().ForEach(c =>
                    this.DataContext.DeleteObject(c)
                    );
                // Chunks that only overlap the range have their signals filtered one by one
                // instead of being deleted.
                foreach (IChunk chunk in this.DataContext.Select("From C In Chunk Where C.Device.DeviceUuid = @DeviceUuid And C.Entity.EntityUuid = @EntityUuid And C.BeginTime <= @EndTime And C.EndTime >= @BeginTime And C.LogicalBeginTime <> #3000-01-01 00:00:00# Select C", ps).Cast<IChunk>())
                {
                    // Only signals lying wholly inside the range are removed; for a range of
                    // 10:00–11:00, a signal from 10:50 to 11:10 is kept because it ends after the
                    // range.
                    IEnumerable<EntityObject> remainingSignals = chunk.Content.Where(s => GetBeginTime(s) < beginTime || GetEndTime(s) > endTime);
                    if (remainingSignals.Count() == 0)
                    {
                        //whoops, nothing left?
                        this.DataContext.DeleteObject(chunk as EntityObject);
                    }
                    else
                    {
                        chunk.Content = remainingSignals;
                        // The chunk bounds are recalculated from the signals that remain, so later
                        // overlap queries see the reduced span.
                        chunk.BeginTime = remainingSignals.Min(s => GetBeginTime(s));
                        chunk.EndTime = remainingSignals.Max(s => GetEndTime(s));
                        this.DataContext.SaveObject(chunk as EntityObject);
                    }
                }
            }
        }

        /// <summary>
        /// Ensures that the chunk of non-finalized signals (LogicalBeginTime = 3000-1-1 00:00:00, LogicalEndTime = 3000-1-1 01:00:00) always contains all currently imported values, for each entity and device
        /// </summary>
        /// <param name="signals"></param>
        /// <param name="entity"></param>
        /// <param name="device"></param>
        private void HandleNonFinalized(IEnumerable<EntityObject> signals, ModelEntityBase entity, Guid device)
        {
            // These bounds identify the open chunk and stay fixed for every entity and device.
            DateTime beginTime = new DateTime(3000, 1, 1);
            DateTime endTime = beginTime.AddHours(1);
            List<QueryParameter> chunkPs = new QueryParameter[]
                                {
                                    new QueryParameter("@EntityUuid", entity.ElementGuid),
                                    new QueryParameter("@DeviceUuid", device),
                                    new QueryParameter("@LogicalBeginTime", beginTime),
                                    new QueryParameter("@LogicalEndTime", endTime)
                                }.ToList();
            EntityObject entityObject = this.DataContext.SelectSingle("From C In Chunk Where C.LogicalBeginTime = @LogicalBeginTime And C.LogicalEndTime = @LogicalEndTime And C.Entity.EntityUuid = @EntityUuid And C.Device.DeviceUuid = @DeviceUuid Select C", chunkPs);
            IChunk chunk;
            // With no non-finalized signals, an existing open chunk is kept but emptied rather
            // than deleted.
            if (signals.Count() == 0)
            {
                //nothing to store, delete existing data if there is any
                if (entityObject != null)
                {
                    chunk = entityObject as IChunk;
                    if (chunk.Content != null)
                    {
                        chunk.Content = null;
                        // The bounds fall back to the logical 3000-01-01 hour, so a range query
                        // over real dates no longer matches this chunk.
                        chunk.BeginTime = chunk.LogicalBeginTime;
                        chunk.EndTime = chunk.LogicalEndTime;
                        this.DataContext.SaveObject(entityObject);
                    }
                }
                //else -> nothing stored, nothing to delete
            }
            else
            {
                if (entityObject != null)
                {
                    chunk = entityObject as IChunk;
                }
                else
                {
                    chunk = this.DataContext.Model.Entities["SYS_Chunk"].CreateEntityObject<IChunk>();
                }
                // The content is replaced outright rather than merged, unlike finalized chunks, so
                // signals dropped from the input disappear from the open chunk.
                chunk.Content = signals;
                chunk.LogicalBeginTime = beginTime;
                chunk.LogicalEndTime = endTime;
                chunk.BeginTime = signals.Min(s => GetBeginTime(s));
                chunk.EndTime = signals.Max(s => GetEndTime(s));
                (chunk as EntityObject).RelationIdentifiers["Device"] = device;
                QueryParameter[] ps = new QueryParameter[]
                {
                    new QueryParameter("@EntityName", entity.Name)
                };
                // Here the entity relation is looked up by entity name, whereas Store uses the
                // element Guid for new finalized chunks.
                EntityObject ent = this.DataContext.SelectSingle("From E In Entity Where E.EntityName = @EntityName Select E", ps);
                chunk.Entity = ent;
                this.DataContext.SaveObject(chunk as EntityObject);
            }
        }
    }
}
