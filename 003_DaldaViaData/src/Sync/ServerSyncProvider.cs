/*
 * Acts as the server side of a Sync Framework session, taking its replica id and current version
 * from the session. It reports server changes and deletes in the version range the client has not
 * yet received, both for model elements and for each entity's records. For an incoming client
 * batch it looks up the server's own version of every item, whether alive, deleted or absent. It
 * then hands the batch and those versions to a notifying change applier, wrapped in the entity
 * applier's pre- and post-apply steps. Before a batch, knowledge is extended with the client
 * replica's last sent anchor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Microsoft.Synchronization;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Database;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.Sync;

internal sealed class ServerSyncProvider : SyncProviderBase
{
    #region Public interface (+ async version for will-be-async interfaces)

    /// <summary>
    /// ReplicaId and CurrentVersion are copied straight from the session, so the session must hold
    /// the server values before construction.
    /// </summary>
    public ServerSyncProvider(SyncSession session)
        : base(session)
    {
        ReplicaId = session.ServerReplicaId;
        CurrentVersion = session.ServerVersion;
    }

    #endregion

    #region Private implementation

    /// <summary>
    /// Adds to the given knowledge the client replica's versions up to the entity's last sent
    /// anchor; an empty entity uuid leaves the knowledge unchanged. Throws when no replica id is
    /// set.
    /// </summary>
    protected override void BeginSyncBatch(Guid entityUuid, SyncKnowledge knowledge)
    {
        if (ReplicaId == Guid.Empty) throw new InvalidOperationException("ReplicaId must set to be able to build knowledge!");

        if (entityUuid != Guid.Empty)
        {
            SyncKnowledge knowledgeToAdd = new SyncKnowledge(IdFormats, new SyncId(SyncSession.ClientReplicaId),
                SyncSession.ClientDataContext.DbClient.GetLastSentAnchor(entityUuid));
            knowledge.Combine(knowledgeToAdd);
        }
    }

    /// <summary>
    /// Works like BeginSyncBatch for the model, using the session's model anchor instead of a
    /// per-entity one.
    /// </summary>
    protected override void BeginModelSyncBatch(SyncKnowledge knowledge)
    {
        if (ReplicaId == Guid.Empty) throw new InvalidOperationException("ReplicaId must set to be able to build knowledge!");

        SyncKnowledge knowledgeToAdd = new SyncKnowledge(IdFormats, new SyncId(SyncSession.ClientReplicaId),
            SyncSession.ModelLastSentAnchor);
        knowledge.Combine(knowledgeToAdd);
    }

    /// <summary>
    /// Reads the entity's changes newer than the last received anchor, up to the server version,
    /// with both bounds passed as bytes. For example, a LastReceivedAnchor of 41 and a server
    /// version of 57 select versions 42 to 57.
    /// </summary>
    protected override IEnumerable<EntityObject> GetDataChanges(Guid syncPartnerReplicaId, ModelEntityBase entity)
    {
        return ReadDataChanges(SyncSession.ServerDataContext, entity.Name, BitConverter.GetBytes(SyncSession.CurrentSyncEntity.LastReceivedAnchor + 1), BitConverter.GetBytes(SyncSession.ServerVersion), syncPartnerReplicaId);
    }

    /// <summary>
    /// Uses the same range as for data changes, but the bounds are passed as numbers rather than
    /// bytes.
    /// </summary>
    protected override IEnumerable<ModelElement> GetModelChanges(Guid syncPartnerReplicaId)
    {
        return ReadModelChanges(SyncSession.ModelLastReceivedAnchor + 1, SyncSession.ServerVersion, syncPartnerReplicaId);
    }

    /// <summary>
    /// Reads deleted records over the same range as GetDataChanges.
    /// </summary>
    protected override IEnumerable<EntityObject> GetDataDeletes(Guid syncPartnerReplicaId, ModelEntityBase entity)
    {
        return ReadDataDeletes(SyncSession.ServerDataContext, entity.Name, BitConverter.GetBytes(SyncSession.CurrentSyncEntity.LastReceivedAnchor + 1), BitConverter.GetBytes(SyncSession.ServerVersion), syncPartnerReplicaId);
    }

    protected override IEnumerable<EntityObject> GetModelDeletes(Guid syncPartnerReplicaId)
    {
        return ReadModelDeletes(SyncSession.ServerDataContext, BitConverter.GetBytes(SyncSession.ModelLastReceivedAnchor + 1), BitConverter.GetBytes(SyncSession.ServerVersion), syncPartnerReplicaId);
    }

    /// <summary>
    /// The server's local versions are worked out before applying, so conflicts are judged against
    /// the server's current state. The retriever must be an EntityObjectChangeDataRetriever or the
    /// cast throws, and its batch flags drive the applier's pre- and post-apply steps.
    /// </summary>
    protected override void ProcessDataChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, IChangeDataRetriever changeDataRetriever, SyncKnowledge knowledge, SyncCallbacks syncCallbacks)
    {
        NotifyingChangeApplier changeApplier = new NotifyingChangeApplier(IdFormats);
        EntityObjectChangeApplier entityObjectChangeApplier = new EntityObjectChangeApplier(SyncSession, PartnerType.Server, SyncSession.ServerDataContext, IdFormats);

        // Server doesn't have multiple Batches, it just tells the client if it has multiple Batches. 
        // Any changes sent from the Client will been seen as only one batch on the server.

        IEnumerable<ItemChange> localVersionChanges = GetLocalVersions(sourceChanges);
        EntityObjectChangeDataRetriever retriever = (EntityObjectChangeDataRetriever)changeDataRetriever;
        entityObjectChangeApplier.PreApplyChanges(
            this,
            retriever.IsFirstBatch,
            retriever.IsLastBatch,
            retriever.EntityHasChanges,
            SyncSession.CurrentSyncStep);

        // An empty ForgottenKnowledge is passed, so none of the server's deletions count as
        // forgotten.
        changeApplier.ApplyChanges(resolutionPolicy, sourceChanges, changeDataRetriever, localVersionChanges, knowledge, new ForgottenKnowledge(), entityObjectChangeApplier, null, syncCallbacks);

        entityObjectChangeApplier.PostApplyChanges(
            this,
            retriever.IsFirstBatch,
            retriever.IsLastBatch,
            retriever.EntityHasChanges,
            SyncSession.CurrentSyncStep);
    }

    /// <summary>
    /// Builds its own id format group and a retriever over the incoming changes, bound to the
    /// server model. No local versions are passed, and the callbacks object is created here with no
    /// handlers attached.
    /// </summary>
    protected override void ProcessModelChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, object changeDataRetriever, SyncKnowledge knowledge)
    {
        // Server doesn't have multiple Batches, it just tells the client if it has multiple Batches.
        // Any changes sent from the Client will been seen as only one batch on the server.
        var idFormats = CreateSyncIdFormatGroup();
        SyncCallbacks resolutionCallbacks = new SyncCallbacks();
        NotifyingChangeApplier changeApplier = new NotifyingChangeApplier(idFormats);
        IChangeDataRetriever dataRetriever = new ModelElementChangeDataRetriever(idFormats, ((ModelElementChangeDataRetriever)changeDataRetriever).Changes.Values, SyncSession.ServerDataContext.Model);
        ModelElementChangeApplier modelElementChangeApplier = new ModelElementChangeApplier(SyncSession, PartnerType.Server, idFormats);
        changeApplier.ApplyChanges(resolutionPolicy, sourceChanges, dataRetriever, knowledge, new ForgottenKnowledge(), modelElementChangeApplier, null, resolutionCallbacks);
    }

    protected override Model GetModel()
    {
        return SyncSession.ServerModel;
    }

    /// <summary>
    /// Returns one server-side entry per incoming item, in the order received; an empty batch gives
    /// an empty list.
    /// </summary>
    private IEnumerable<ItemChange> GetLocalVersions(ChangeBatch sourceChanges)
    {
        List<ItemChange> itemChangeList = new List<ItemChange>(sourceChanges.Count());

        if (!sourceChanges.IsEmpty)
        {
            SyncId replicaSyncId = new SyncId(ReplicaId);

            //Create a temporary data table to not miss dead rows
            DataTable sourceObjectUuids = new DataTable("DataSource");
            // A single Guid column lets the uuids be passed as a table parameter to both the live
            // and the dead query.
            sourceObjectUuids.Columns.Add("ElementUuid", typeof(Guid));
            foreach (ItemChange sourceChange in sourceChanges)
            {
                sourceObjectUuids.Rows.Add(DaldaViaSyncId.GetObjectUuid(sourceChange.ItemId));
            }

            // The entity is taken from the first item only, so the batch is expected to hold a
            // single entity; First throws if the server model lacks it.
            ModelEntityBase entity = SyncSession.ServerModel.Entities.Where(e => e.ElementGuid == DaldaViaSyncId.GetEntityUuid(sourceChanges.First().ItemId)).First();

            string queryForLocalVersion = SyncSession.SyncQueryDefinition.DefaultQueryForLocalVersion;
            IEnumerable<SyncTable> tableDefs = SyncSession.SyncQueryDefinition.SyncTableDefinitions.Where(d => d.EntityName == entity.Name);
            // A per-entity query, when one is defined, replaces the default; its {0} placeholder
            // is filled with the entity name.
            if (tableDefs.Count() != 0) queryForLocalVersion = tableDefs.First().QueryForLocalVersion;

            QueryParameter[] queryParameters = new QueryParameter[]
            {
                new QueryParameter("@SourceObjectUuid", sourceObjectUuids),
                new QueryParameter("@UserAccountUuid", SyncSession.CurrentUserAccountUuid),
            };

            // Aktuelle Daten abfragen
            var liveObjects = SyncSession.ServerDataContext.DbClient.Select(
                    string.Format(CultureInfo.InvariantCulture, queryForLocalVersion, entity.Name),
                    SyncSession.ServerDataContext.Model,
                    new SelectSettings { BlobHandling = BlobHandling.VersionInfoOnly },
                    queryParameters)
                .ToList();

            // Tote Daten abfragen
            var deadObjects = SyncSession.ServerDataContext.Select(
                    string.Format(CultureInfo.InvariantCulture, "From X In DeadOf({0}) Where X.SYS_DeadUuid In @SourceObjectUuid Select X With ( VersionInfoOnly )", entity.Name),
				    new QueryParameter("@SourceObjectUuid", sourceObjectUuids))
                .ToList<EntityObject>();

            foreach (ItemChange srcItem in sourceChanges)
            {
                // Each item is checked as live, then dead, then missing, then unknown, and the
                // first match decides its entry.
                var alive = liveObjects.Where(eo => eo.ObjectUuid == DaldaViaSyncId.GetObjectUuid(srcItem.ItemId));

                //Then compare the times
                if (alive.Count() > 0)
                {
                    var live = alive.First();
                    // Versions use replica key 0, which Sync Framework uses for the local replica,
                    // together with the stored creation and last update ticks.
                    itemChangeList.Add(
                        new ItemChange(
                            IdFormats,
                            replicaSyncId,
                            DaldaViaSyncId.Create(live.Entity.ElementGuid, live.ObjectUuid),
                            ChangeKind.Update,
                            new SyncVersion(0, live.CreationVersion),
                            new SyncVersion(0, live.LastUpdateVersion)));
                    continue;
                }

                var dead = deadObjects.Where(eo => (Guid)eo.GetMember("SYS_DeadUuid") == DaldaViaSyncId.GetObjectUuid(srcItem.ItemId));

                if (dead.Any()) //The object was dead
                {
                    var deadO = dead.First();
                    // Reported as deleted with the dead row's versions, so the applier can weigh
                    // the client's change against the deletion.
                    itemChangeList.Add(
                        new ItemChange(
                            IdFormats,
                            replicaSyncId,
                            DaldaViaSyncId.Create(entity.ElementGuid, (Guid)deadO.GetMember("SYS_DeadUuid")),
                            ChangeKind.Deleted,
                            new SyncVersion(0, deadO.CreationVersion),
                            new SyncVersion(0, deadO.LastUpdateVersion)));
                    continue;
                }

                // For example, with a LastSentAnchor of 100, an item created at tick 90 is treated
                // as missing, while one created at tick 150 falls through and is reported as
                // unknown. Missing items are recorded in the session and given versions 0 and 0.
                if (srcItem.CreationVersion.TickCount <= SyncSession.CurrentSyncEntity.LastSentAnchor) {
	                // We received a Item from our partner and told him that we don't have this object. 
                    // His last sent Anchor contains this version and therefore we should have this object. -> assume archive object
	                SyncSession.MissingObjectUuids.Add(srcItem.ItemId);
	                Logger.Write(LogLevel.Warning, "GetLocalVersions: missing item: {0} {1} {2}", entity.ElementGuid, DaldaViaSyncId.GetObjectUuid(srcItem.ItemId), ReplicaId);
                    itemChangeList.Add(
						new ItemChange(
							IdFormats,
							replicaSyncId,
							srcItem.ItemId,
							ChangeKind.Update,
							new SyncVersion(0, 0),
							new SyncVersion(0, 0)));
                    // Items that reach the end of the loop get UnknownItem with unknown versions,
                    // meaning the server does not hold them.
                    continue;
                }

                // The object is not present; Didn't occur now
                // yet some other sync partner could have sent the object and it is on the way
                // -> Tell syncanyhow the partner should create it.
                itemChangeList.Add(
                    new ItemChange(
                        IdFormats,
                        replicaSyncId,
                        srcItem.ItemId,
						ChangeKind.UnknownItem,
						SyncVersion.UnknownVersion,
						SyncVersion.UnknownVersion));
            }
        }
        return itemChangeList;
    }

    #endregion
}
