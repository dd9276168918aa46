/*
 * Stores and loads signal objects packed into hour-long chunk records through a client
 * DataContext. Store looks up each signal's device through its lineage, then groups signals by
 * device, entity and the hour of their end time. Finalized signals are merged into per-hour
 * chunks, and non-finalized ones replace the content of one open chunk per entity and device, all
 * inside one transaction. Load either queries chunks whose span overlaps a MultiDuration or, once
 * PrefetchBeginTime is set, filters the in-memory chunkCache and unpacks content blobs through
 * signalCache; both paths then keep only signals that intersect the duration. The removal methods
 * trim or delete chunks in a time range, or delete every chunk of a user account.
 */
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel.Signals;
using DaldaVia.Data.QueryLanguage;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using DaldaVia.Data.DataModel;

namespace DaldaVia.SignalStorage
{
    /// <summary>
    /// Public interface to store/load signals. This class is not thread-safe, create a new instance of this class per thread.
    /// </summary>
    public partial class SignalStorageManager
    {
        #region Public static
        /// <summary>
        /// Together with SignalDateMaxValue this marks the full range: RemoveSignalsWithinRange
        /// takes its fast delete-everything path only when given exactly this pair.
        /// </summary>
        public static readonly DateTime SignalDateMinValue = new DateTime(1900, 01, 01, 00, 00, 00);

        //Logical begin time (chunk key filter) for non-finalized chunks.
        public static readonly DateTime SignalDateMaxValue = new DateTime(3000, 01, 01, 00, 00, 00);

        #endregion

        #region Private fields

        /// <summary>
        /// Taken as a read lock in the prefetch branch of Load while chunkCache is filtered and
        /// read.
        /// </summary>
        readonly ReaderWriterLockSlim chunkLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Chunk summaries (entity, device, times, content id) that the prefetch branch of Load
        /// filters instead of querying the database.
        /// </summary>
        readonly List<SimpleChunk> chunkCache = new List<SimpleChunk>();
        /// <summary>
        /// Unpacked chunk content keyed by content UUID and filled lazily by GetRelatedData; a
        /// missing blob is stored as null, so it stays null until ClearCache.
        /// </summary>
        readonly ConcurrentDictionary<Guid, IEnumerable<EntityObject>> signalCache = new ConcurrentDictionary<Guid, IEnumerable<EntityObject>>();

        #endregion

        #region Constructor

        /// <summary>
        /// Fails with ArgumentException unless the context is a client context.
        /// </summary>
        public SignalStorageManager(DataContext dataContext)
        {
            if (dataContext.DataContextType != DataContextType.Client)
                throw new ArgumentException("Provided data context is not of type client.", "dataContext");

            //Do not set or clear client cache in here
            DataContext = dataContext;
            // Both GUIDs are resolved once from the model and are used later to address chunk
            // content blobs in GetRelatedData.
            ContentPropertyUuid = DataContext.Model.Entities["Chunk"].Properties["Content"].ElementGuid;
            ChunkEntityUuid = DataContext.Model.Entities["Chunk"].ElementGuid;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// DataContext
        /// </summary>
        public DataContext DataContext { get; private set; }

        /// <summary>
        ///  Prefetch begin time (chunk filter)
        /// </summary>
        public DateTime? PrefetchBeginTime { get; private set; }
        /// <summary>
        /// Prefetch end time (chunk filter)
        /// </summary>
        public DateTime? PrefetchEndTime { get; private set; }

        /// <summary>
        /// Returns the GUID of the 'Content' property of the 'Chunk' entity
        /// </summary>
        private Guid ContentPropertyUuid { get; set; }

        /// <summary>
        /// Returns the GUID of the 'Chunk' entity
        /// </summary>
        private Guid ChunkEntityUuid { get; set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Clears the cache of this instance
        /// </summary>
        public void ClearCache()
        {
            // Only the unpacked-signal cache is emptied; chunkCache and the prefetch bounds are
            // left as they are.
            signalCache.Clear();
        }

        /// <summary>
        /// Stores a given collection of signals.
        /// </summary>
        /// <param name="signals">Signals</param>
        public void Store(IEnumerable<EntityObject> signals)
        {
            // Any exception below, including a missing lineage or a duplicate signal, reaches the
            // catch block, which rolls back and rethrows.
            try
            {
                //No prefetching for stores
                var finalized = signals.Where(s => (bool)s.GetMember("Finalized"));
                //lineageUuids
                var lineageUuids = signals.Select(s => s.RelationIdentifiers["Lineage"].Value).Distinct();
                // Maps each distinct lineage UUID to its device UUID, so the loops below can group
                // signals by device; every lookup runs before the transaction begins.
                Dictionary<Guid, Guid> lineageDevices = new Dictionary<Guid, Guid>();
                foreach (var lineageUuid in lineageUuids)
                {
                    var parameters = new QueryParameter[]
                    {
                        new QueryParameter("@LineageUuid", lineageUuid)
                    };
                    // A signal whose lineage row does not exist aborts the whole store.
                    var lineageObject = DataContext.SelectSingle("From L In SignalLineage Where L.SignalLineageUuid = @LineageUuid Select L", parameters);
                    if (lineageObject == null)
                    {
                        throw new ArgumentException("Tried to store signal without existing corresponding lineage.");
                    }
                    lineageDevices[lineageUuid] = lineageObject.RelationIdentifiers["Device"].Value;
                }
                // The chunk hours come from the end times of finalized signals, truncated to the
                // hour: an end time of 14:37:12 gives a chunk that begins at 14:00:00 and ends at
                // 15:00:00.
                var entities = signals.Select(s => s.Entity).Distinct();
                var chunks = finalized.Select(s => GetEndTime(s)).Select(s => new DateTime(s.Year, s.Month, s.Day, s.Hour, 0, 0)).Distinct();
                // Every chunk write and every open-chunk update for all devices and entities is
                // committed together at the end, or not at all.
                DataContext.DbClient.BeginTransaction();
                // One pass per device, entity and hour; combinations that hold no signals are
                // skipped before any query is run.
                foreach (Guid device in lineageDevices.Values.Distinct())
                {
                    foreach (var entity in entities)
                    {
                        foreach (var chunkBeginTime in chunks)
                        {
                            var chunkEndTime = chunkBeginTime.AddHours(1);
                            // The device test goes through lineageDevices, so signals are matched
                            // by the device of their lineage, and BelongsToChunk keeps only those
                            // whose end time falls in this hour.
                            var signalsInChunk = finalized.Where(s => s.Entity.Equals(entity) && device.Equals(lineageDevices[s.RelationIdentifiers["Lineage"].Value]))
                                .Where(s => BelongsToChunk(chunkBeginTime, GetEndTime(s)));
                            if (signalsInChunk.Count() > 0)
                            {
                                var chunkParameters = new QueryParameter[]
                                {
                                    new QueryParameter("@LogicalBeginTime", chunkBeginTime),
                                    new QueryParameter("@LogicalEndTime", chunkEndTime),
                                    new QueryParameter("@EntityUuid", entity.ElementGuid),
                                    new QueryParameter("@DeviceUuid", device),
                                };
                                // An existing chunk must match the logical hour bounds, entity and
                                // device exactly.
                                var existingChunk = DataContext.SelectSingle(
                                    "From C In Chunk " +
                                    "Where C.LogicalBeginTime = @LogicalBeginTime And C.LogicalEndTime = @LogicalEndTime " +
                                    "And C.Entity.EntityUuid = @EntityUuid And C.Device.DeviceUuid = @DeviceUuid " +
                                    "Select C", chunkParameters) as IChunk;
                                if (existingChunk != null)
                                {
                                    // New signals come first and the stored content is appended
                                    // after them; the chunk's BeginTime and EndTime are then
                                    // recomputed over the merged list.
                                    var newContent = new List<EntityObject>();
                                    newContent.AddRange(signalsInChunk);
                                    var existingContent = existingChunk.Content;
                                    if (existingContent != null)
                                    {
                                        // A signal already in the chunk makes the whole store
                                        // fail, and the transaction is rolled back. Duplicates are
                                        // judged by their ObjectUuid.
                                        if (existingContent.Intersect(newContent, new EntityObjectComparer()).Count() > 0)
                                        {
                                            throw new ArgumentException("Trying to store already stored signal");
                                        }
                                        newContent.AddRange(existingContent);
                                    }
                                    existingChunk.Content = newContent;
                                    // BeginTime can fall before the logical hour, because only the
                                    // end time picks the chunk: a signal from 13:50 to 14:10 sits
                                    // in the 14:00 chunk, and its BeginTime becomes 13:50.
                                    existingChunk.BeginTime = newContent.Min(s => GetBeginTime(s));
                                    existingChunk.EndTime = newContent.Max(s => GetEndTime(s));
                                    DataContext.SaveObject(existingChunk as EntityObject);
                                }
                                else
                                {
                                    // A new chunk gets the hour bounds as its logical span and the
                                    // signals' own earliest begin and latest end as BeginTime and
                                    // EndTime.
                                    IChunk newChunk = DataContext.Model.Entities["SYS_Chunk"].CreateEntityObject<IChunk>();
                                    newChunk.Content = signalsInChunk;
                                    newChunk.LogicalBeginTime = chunkBeginTime;
                                    newChunk.LogicalEndTime = chunkEndTime;
                                    newChunk.BeginTime = signalsInChunk.Min(s => GetBeginTime(s));
                                    newChunk.EndTime = signalsInChunk.Max(s => GetEndTime(s));
                                    (newChunk as EntityObject).RelationIdentifiers["Device"] = device;
                                    var parameters = new QueryParameter[]
                                    {
                                        new QueryParameter("@EntityUuid", entity.ElementGuid),
                                    };
                                    // The Entity relation is set from the Entity row that matches
                                    // the model entity's GUID.
                                    var entityObjectEntity = DataContext.SelectSingle("From E In Entity Where E.EntityUuid = @EntityUuid Select E", parameters);
                                    newChunk.Entity = entityObjectEntity;
                                    DataContext.SaveObject(newChunk as EntityObject);
                                }
                            }
                        }
                        // This runs for every device and entity pair, even when it has no
                        // non-finalized signals; an empty sequence makes HandleNonFinalized clear
                        // that pair's open chunk.
                        HandleNonFinalized(signals.Where(s => ! (bool)s.GetMember("Finalized")).Where(s => s.Entity.Equals(entity) && device.Equals(lineageDevices[s.RelationIdentifiers["Lineage"].Value])), entity, device);
                    }
                }
                // Reached only when every chunk has been saved without an exception.
                DataContext.DbClient.TryCommitTransaction();
            }
            catch(Exception)
            {
                // The original exception is rethrown after the rollback attempt.
                DataContext.DbClient.TryRollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Loads signals from sql for the entity in requested range.
        /// </summary>
        /// <param name="duration">The <see cref="MultiDuration"/> which filters what to load.</param>
        /// <param name="entityName">The name of the entity to load signals for.</param>
        /// <param name="deviceUuid">The optional id of the device to load signals for.</param>
        /// <returns>A IEnumerable of EntityObjects found.</returns>
        public IEnumerable<EntityObject> Load(MultiDuration duration, string entityName, Guid? deviceUuid = null)
        {
            // Resolves the entity name to its model GUID and delegates to the private overload.
            return Load(duration, DataContext.Model.Entities[entityName].ElementGuid, deviceUuid);
        }

        /// <summary>
        /// Deletes chunks that lie wholly inside the range and rewrites partly overlapping chunks
        /// without the signals that lie inside it; the device and entity must both match.
        /// </summary>
        public void RemoveSignalsWithinRange(DateTime beginTime, DateTime endTime, Guid deviceUuid, Guid entityUuid)
        {
            var parameterList = new List<QueryParameter>
            {
                new QueryParameter("@BeginTime", beginTime),
                new QueryParameter("@EndTime", endTime),
                new QueryParameter("@DeviceUuid", deviceUuid),
                new QueryParameter("@EntityUuid", entityUuid)
            };

            //Fast path for deleting entity signal data completely
            if (beginTime == SignalDateMinValue && endTime == SignalDateMaxValue)
            {
                // The full range removes every chunk of this device and entity, including the open
                // chunk of non-finalized signals, which the other branch never touches.
                DataContext.Select(
                        "From C In Chunk Where C.Device.DeviceUuid = @DeviceUuid And C.Entity.EntityUuid = @EntityUuid Select C With (VersionInfoOnly)",
                        parameterList)
                    .ToList()
                    .ForEach(c => { DataContext.DeleteObject(c); });
            }
            else
            {
                // Delete chunks that are completely overlapping
                DataContext.Select(
                        "From C In Chunk Where C.Device.DeviceUuid = @DeviceUuid And C.Entity.EntityUuid = @EntityUuid And C.BeginTime >= @BeginTime And C.EndTime <= @EndTime And C.LogicalBeginTime <> #3000-01-01 00:00:00# Select C With (VersionInfoOnly)",
                        parameterList)
                    .ToList()
                    .ForEach(c => { DataContext.DeleteObject(c); });

                // Handle partial chunks that need to update the content
                foreach (var chunk in DataContext.Select(
                             "From C In Chunk Where C.Device.DeviceUuid = @DeviceUuid And C.Entity.EntityUuid = @EntityUuid And C.BeginTime <= @EndTime And C.EndTime >= @BeginTime And C.LogicalBeginTime <> #3000-01-01 00:00:00# Select C", parameterList).Cast<IChunk>())
                {
                    // Both queries in this branch skip chunks whose LogicalBeginTime is the
                    // year-3000 open slot. A signal is kept if it starts before or ends after the
                    // range, so partly overlapping signals survive whole: for 10:00–11:00, a
                    // signal from 10:15 to 10:30 is dropped, but one from 09:50 to 10:10 stays.
                    var chunkContent = chunk.Content.Where(s => GetBeginTime(s) < beginTime || GetEndTime(s) > endTime);
                    // A chunk left with no signals is deleted rather than saved empty.
                    if (chunkContent.Count() == 0)
                    {
                        DataContext.DeleteObject(chunk as EntityObject);
                    }
                    else
                    {
                        chunk.Content = chunkContent;
                        // The bounds are recomputed from the remaining signals, so the chunk's
                        // span shrinks to what it still holds.
                        chunk.BeginTime = chunkContent.Min(s => GetBeginTime(s));
                        chunk.EndTime = chunkContent.Max(s => GetEndTime(s));
                        DataContext.SaveObject(chunk as EntityObject);
                    }
                }

            }
        }

        /// <summary>
        /// Within one transaction, it clears the user's Salt and BlobEncryptionKey, deletes every
        /// chunk on the user's devices in batches, deprecates those devices and saves the user.
        /// progressCallback gets (processed, total).
        /// </summary>
        internal static void RemoveAllSignalData(DataContext dc, Guid userAccountUuid, Action<int, int> progressCallback)
        {
            dc.DbClient.BeginTransaction();
            try
            {
                var parameters = new QueryParameter[]
                {
                    new QueryParameter("@UserAccountUuid", userAccountUuid)
                };
                // Dynamic, so the Salt and BlobEncryptionKey members are resolved at run time.
                dynamic user = dc.SelectSingle("From U In UserAccount Where U.UserAccountUuid = @UserAccountUuid Select U", parameters);
                if (user == null)
                {
                    throw new Exception(String.Format("Could not get user for id {0}.", userAccountUuid));
                }
                user.Salt = null;
                user.BlobEncryptionKey = null;
                // The total is counted once before deletion starts and is used both for progress
                // and to end the loop.
                int totalChunks = Convert.ToInt32(dc.SelectSingle(
                    "From C In Chunk " +
                    "Where C.Device.UserAccount.UserAccountUuid = @UserAccountUuid " +
                    "Select New With { .Cnt = Count() }",
                    parameters).GetMember("Cnt"));
                bool more = true;
                int chunkLimit = 200;
                int progressUpdateBatchSize = 25;
                int processed = 0;
                // Progress is reported at 0 first, then after every 25th deletion: for 60 chunks
                // the calls are (0,60), (25,60) and (50,60).
                progressCallback(processed, totalChunks);
                while (more)
                {
                    // Each pass takes at most 200 chunks for the user; the chunks deleted in
                    // earlier passes no longer match the query.
                    var chunksToDeleteList =
                        dc.SelectTop(
                            "From C In Chunk " +
                            "Where C.Device.UserAccount.UserAccountUuid = @UserAccountUuid " +
                            "Select C With (VersionInfoOnly)", chunkLimit, parameters).ToList();
                    chunksToDeleteList.ForEach(c =>
                    {
                        dc.DeleteObject(c);
                        if (++processed % progressUpdateBatchSize == 0)
                        {
                            progressCallback(processed, totalChunks);
                        }
                    });
                    // The loop ends once the counted total is reached or a pass returns no chunks:
                    // 450 chunks take passes of 200, 200 and 50, and then processed equals 450.
                    more = processed < totalChunks && chunksToDeleteList.Count > 0;
                }
                // mark all devices of user as deprecated
                foreach (EntityObject device in dc.Select(
                    "From D In Device " +
                    "Where D.UserAccount.UserAccountUuid = @UserAccountUuid " +
                    "Select D", parameters))
                {
                    // Devices are deprecated only after all of their chunks have been deleted.
                    dc.DbClient.DeprecateDevice(device.ObjectUuid);
                }
                dc.SaveObject(user);
                dc.DbClient.TryCommitTransaction();
            }
            catch (Exception)
            {
                // Any failure undoes the deletions, the device deprecations and the cleared user
                // fields, then rethrows.
                dc.DbClient.RollbackTransaction();
                throw;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Compares year, month, day and hour, which matches the hour truncation in Store:
        /// 14:59:59.999 belongs to the 14:00 chunk and 15:00:00 belongs to the 15:00 chunk.
        /// </summary>
        private static bool BelongsToChunk(DateTime chunkBegin, DateTime endTime)
        {
            return chunkBegin.Year == endTime.Year && chunkBegin.Month == endTime.Month
                && chunkBegin.Day == endTime.Day && chunkBegin.Hour == endTime.Hour;
        }
        /// <summary>
        /// IDuration is tested first, so a type that implements both interfaces uses BeginTime; for
        /// a point signal, begin and end are both EventTime. Any other signal throws
        /// ArgumentException.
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
        /// Mirrors GetBeginTime and is the time that chooses a signal's chunk hour in Store.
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
        /// Loads signals from sql for the entity in requested range
        /// </summary>
        /// <param name="duration">The <see cref="MultiDuration"/> which filters what to load.</param>
        /// <param name="entityUuid">The Uuid of the entity to load signals of.</param>
        /// <param name="deviceUuid">The optional id of the device to load signals for.</param>
        /// <returns>A IEnumerable of EntityObjects found.</returns>
        /// <remarks>The returned EntityObjects need persistment to be saved to database</remarks>
        private IEnumerable<EntityObject> Load(MultiDuration duration, Guid entityUuid, Guid? deviceUuid = null)
        {
            //Flatten MultiDuration if necessary
            if (!duration.Flat)
            {
                // A non-flat input is replaced by a new MultiDuration built from its durations,
                // and Flatten is called on that instance, not on the caller's object.
                var d = new MultiDuration(duration.Durations);
                d.Flatten();
                duration = d;
            }

            //Load chunks and synthesize a IEnumerable<EntityObject> from it
            if (PrefetchBeginTime != null)
            {
                // The ToList calls below run inside the lock, so chunkCache has been fully read
                // before the lock is released.
                chunkLock.EnterReadLock();
                try
                {
                    var chunks = chunkCache.Where(c => c.EntityUuid == entityUuid);
                    if (deviceUuid != null)
                    {
                        chunks = chunks.Where(c => c.DeviceUuid == deviceUuid);
                    }
                    // The overlap tests use <= and >=, so a chunk that only touches a duration at
                    // its edge is still included; the per-signal Intersects check below does the
                    // exact filtering.
                    if (duration.Durations.Count() == 1)
                    {
                        //Duration filter condition for chunks: prev begin < this end && prev end > this begin
                        chunks = chunks.Where(c => c.BeginTime <= duration.Durations.Single().EndTime && c.EndTime >= duration.Durations.Single().BeginTime).ToList();
                    }
                    else
                    {
                        // Builds an OR chain that starts from false: for durations d1 and d2 it
                        // evaluates (false || overlaps d1) || overlaps d2. With no durations it
                        // selects no chunks.
                        Func<SimpleChunk, bool> chunkCondition = duration.Durations.Aggregate(new Func<SimpleChunk, bool>(s => false), (acc, d) => c => acc(c) || (c.BeginTime <= d.EndTime && c.EndTime >= d.BeginTime));
                        chunks = chunks.Where(chunkCondition).ToList();
                    }
                    // Each chunk's content comes from signalCache or blob storage; chunks whose
                    // blob is missing give null and are skipped.
                    return chunks
                        .Select(GetRelatedData)
                        .Where(c => c != null)
                        .SelectMany(c => c)
                        .Where(s => duration.Intersects(
                            GetBeginTime(s),
                            GetEndTime(s))).ToList();
                }
                finally
                {
                    chunkLock.ExitReadLock();
                }
            }
            else
            {
                string durationPredicate;
                ICollection<QueryParameter> durationParameters = new List<QueryParameter>();
                // Produces a predicate on the chunk BeginTime and EndTime columns along with its
                // parameters; the entity filter and the optional device filter are appended after
                // it with And.
                MultiDurationExtensions.BuildMultiDurationPredicate(out durationPredicate, out durationParameters, duration, "C.BeginTime", "C.EndTime");

                List<QueryParameter> parameters = new List<QueryParameter>(durationParameters);
                string chunkFilteringCondition = "C.Entity.EntityUuid = @EntityUuid";
                parameters.Add(new QueryParameter("@EntityUuid", entityUuid));

                if (deviceUuid != null)
                {
                    chunkFilteringCondition += " And C.Device.DeviceUuid = @DeviceUuid";
                    parameters.Add(new QueryParameter("@DeviceUuid", deviceUuid));
                }

                // The Cast, Where and SelectMany steps are deferred, so the per-signal Intersects
                // filter runs while the caller enumerates the result.
                return DataContext
                    .Select("From C In Chunk.Include(\"Device\") Where " + durationPredicate + " And " + chunkFilteringCondition + " Select C",
                        parameters)
                    .Cast<IChunk>()
                    .Where(c => c.Content != null)
                    .SelectMany(c => c.Content)
                    .Where(s => duration.Intersects(
                        GetBeginTime(s),
                        GetEndTime(s)));
            }

        }

        /// <summary>
        /// Returns the signals of a cached chunk: its content blob, unpacked, kept in signalCache by content id.
        /// </summary>
        private IEnumerable<EntityObject> GetRelatedData(SimpleChunk chunk)
        {
            return signalCache.GetOrAdd(chunk.ContentUuid, contentUuid =>
            {
                // The blob is addressed by content id together with the Chunk entity and Content
                // property GUIDs, and it is unpacked with the client's BlobEncryptionKey.
                var blob = DataContext.DbClient.BlobStorage.GetBlobContent(contentUuid, ChunkEntityUuid, ContentPropertyUuid);
                var contentProperty = (BinaryProperty)DataContext.Model.Entities["Chunk"].Properties["Content"];
                return blob == null ? null : (IEnumerable<EntityObject>)contentProperty.Unpack(blob, DataContext.DbClient.BlobEncryptionKey);
            });
        }

        /// <param name="device">EntityObject (UUID) of the device</param>
        private void HandleNonFinalized(IEnumerable<EntityObject> signals, ModelEntityBase entity, Guid device)
        {
            // Non-finalized signals share one open chunk per entity and device, with a logical
            // span from 3000-01-01 00:00 to 01:00, the same begin as SignalDateMaxValue.
            DateTime logicalBeginTime = new DateTime(3000, 1, 1);
            DateTime logicalEndTime = logicalBeginTime.AddHours(1.0);
            var chunkParameters = new List<QueryParameter>(new QueryParameter[]
            {
                new QueryParameter("@EntityUuid", entity.ElementGuid),
                new QueryParameter("@DeviceUuid", device),
                new QueryParameter("@LogicalBeginTime", logicalBeginTime),
                new QueryParameter("@LogicalEndTime", logicalEndTime)
            });
            EntityObject chunk = DataContext.SelectSingle(
                                    "From C In Chunk " +
                                    "Where C.LogicalBeginTime = @LogicalBeginTime And C.LogicalEndTime = @LogicalEndTime " +
                                    "And C.Entity.EntityUuid = @EntityUuid And C.Device.DeviceUuid = @DeviceUuid " +
                                    "Select C", chunkParameters);
            // With no signals, an open chunk that has content is saved with null content and with
            // BeginTime and EndTime reset to its logical bounds; the chunk row itself stays.
            if (signals.Count() == 0)
            {
                if (chunk != null)
                {
                    //Delete
                    IChunk existingChunk = chunk as IChunk;
                    if (existingChunk.Content != null)
                    {
                        existingChunk.Content = null;
                        existingChunk.BeginTime = existingChunk.LogicalBeginTime;
                        existingChunk.EndTime = existingChunk.LogicalEndTime;
                        DataContext.SaveObject(chunk);
                    }
                }
                return;
            }
            // The open chunk's content is replaced entirely by the given signals, not merged with
            // what was stored as finalized chunks are.
            IChunk newChunk = chunk != null ? chunk as IChunk : DataContext.Model.Entities["SYS_Chunk"].CreateEntityObject<IChunk>();
            newChunk.Content = signals;
            newChunk.LogicalBeginTime = logicalBeginTime;
            newChunk.LogicalEndTime = logicalEndTime;
            newChunk.BeginTime = signals.Min(s => GetBeginTime(s));
            newChunk.EndTime = signals.Max(s => GetEndTime(s));
            (newChunk as EntityObject).RelationIdentifiers["Device"] = device;
            var parameters = new QueryParameter[]
            {
                new QueryParameter("@EntityName", entity.Name)
            };
            // Unlike Store, which looks the Entity row up by GUID, this matches it by entity name.
            var entityObject = DataContext.SelectSingle("From E In Entity Where E.EntityName = @EntityName Select E", parameters);
            newChunk.Entity = entityObject;
            DataContext.SaveObject(newChunk as EntityObject);
        }

        #endregion
    }
}
