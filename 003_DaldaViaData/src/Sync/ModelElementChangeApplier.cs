/*
 * Applies incoming data-model changes to one side of a sync session, acting as the Sync Framework
 * change applier target. The constructor picks the client or server data context and model by
 * partner type, and every later call works on that pair. Creates and updates run as operations
 * against the database client, while deletes remove the element from its owning collection in the
 * in-memory model and then save the whole model. TryGetDestinationVersion supplies the local
 * versions, live or deleted, that the engine compares, and StoreKnowledgeForScope records the
 * session version as an anchor. Change-unit saves, conflict saving and data retrieval throw
 * NotSupportedException.
 */
using Microsoft.Synchronization;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;
using System.Data.SqlClient;
using System;
using System.Data;
using System.Collections;
using System.Data.Common;
using System.Globalization;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.Sync
{
    internal sealed class ModelElementChangeApplier : INotifyingChangeApplierTarget
    {
        private SyncIdFormatGroup syncIdFormatGroup;
        /// <summary>
        /// context and model always belong to the same side: the client data context and model for
        /// a Client partner, otherwise the server's.
        /// </summary>
        private DataContext context;
        private Model model;
        private SyncSession syncSession;
        private PartnerType partnerType;


        public ModelElementChangeApplier(SyncSession syncSession, PartnerType partnerType, SyncIdFormatGroup syncIdFormatGroup)
        {
            this.syncSession = syncSession;
            this.partnerType = partnerType;

            this.context = (partnerType == PartnerType.Client) ? syncSession.ClientDataContext : syncSession.ServerDataContext;
            this.model = (partnerType == PartnerType.Client) ? syncSession.ClientModel : syncSession.ServerModel;

            this.syncIdFormatGroup = syncIdFormatGroup;
        }

        public SyncIdFormatGroup IdFormats
        {
            get { return this.syncIdFormatGroup; }
        }

        /// <summary>
        /// The other side's replica id: for a Client partner this is ServerReplicaId. It is passed
        /// with every operation and model save made here.
        /// </summary>
        public Guid SyncPartnerReplicaId
        {
            get
            {
                return (this.partnerType == PartnerType.Client) ? this.syncSession.ServerReplicaId : this.syncSession.ClientReplicaId;
            }
        }

        /// <summary>
        /// This side's own replica id, used as the replica in the destination versions built by
        /// TryGetDestinationVersion.
        /// </summary>
        public Guid ReplicaId
        {
            get
            {
                return (this.partnerType == PartnerType.Client) ? this.syncSession.ClientReplicaId : this.syncSession.ServerReplicaId;
            }
        }

        public IChangeDataRetriever GetDataRetriever()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ticks are the database's current version number rather than a local counter.
        /// </summary>
        public ulong GetNextTickCount()
        {
            return this.context.DbClient.GetCurrentVersion();
        }

        public void SaveChangeWithChangeUnits(ItemChange change, SaveChangeWithChangeUnitsContext context)
        {
            throw new NotSupportedException();
        }

        public void SaveConflict(ItemChange conflictingChange, object conflictingChangeData, SyncKnowledge conflictingChangeKnowledge)
        {
            throw new NotSupportedException();
        }

        public void SaveItemChange(SaveChangeAction saveChangeAction, ItemChange change, SaveChangeContext context)
        {
            // The change data is expected to be a ModelElement; any other type makes this cast
            // throw InvalidCastException.
            ModelElement modelElement = (ModelElement)context.ChangeData;

            // Only Create, UpdateVersionAndData and DeleteAndStoreTombstone are handled; any other
            // action leaves the model and the database untouched.
            switch (saveChangeAction)
            {
                case SaveChangeAction.Create:
                    // Creates and updates go straight to the database client as operations built
                    // from the incoming element, passed with the partner's replica id.
                    CreateOperation createOperation = new CreateOperation(modelElement);
                    this.context.DbClient.ExecuteOperation(createOperation, SyncPartnerReplicaId);
                    break;

                case SaveChangeAction.UpdateVersionAndData:
                    UpdateOperation updateOperation = new UpdateOperation(modelElement);
                    this.context.DbClient.ExecuteOperation(updateOperation, SyncPartnerReplicaId);
                    break;

                case SaveChangeAction.DeleteAndStoreTombstone:
                    // The element to delete is found in this side's model by the object uuid part
                    // of the item id. If none exists, nothing is removed or saved.
                    ModelElement changedElement = this.model.GetModelElementByUuid(DaldaViaSyncId.GetObjectUuid(change.ItemId));

                    if (changedElement != null)
                    {
                        // The type checks are independent ifs, not an else-if chain, so the
                        // removal for every matching type runs. Child elements are removed by name
                        // from the entity named by their Parent.
                        if (changedElement is ModelEntity)
                        {
                            this.model.Entities.Remove(changedElement.Name);
                        }

                        if (changedElement is ModelProperty)
                        {
                            this.model.Entities[changedElement.Parent.Name].Properties.Remove(changedElement.Name);
                        }

                        // Relations are removed only when they have a parent. LogicalRelation is
                        // tested first, so only a relation that is not a LogicalRelation reaches
                        // the Relations collection.
                        if (changedElement is RelationBase && changedElement.Parent != null)
                        {
                            if (changedElement is LogicalRelation)
                            {
                                this.model.Entities[changedElement.Parent.Name].LogicalRelations.Remove(changedElement.Name);
                            }
                            else if (changedElement is Relation)
                            {
                                this.model.Entities[changedElement.Parent.Name].Relations.Remove(changedElement.Name);
                            }
                        }

                        if (changedElement is ValidationRule)
                        {
                            this.model.Entities[changedElement.Parent.Name].ValidationRules.Remove(changedElement.Name);
                        }

                        if (changedElement is Triggers.Trigger)
                        {
                            this.model.Entities[changedElement.Parent.Name].Triggers.Remove(changedElement.Name);
                        }

                        ModelEntityInterface modelEntityInterface = changedElement as ModelEntityInterface;

                        if (modelEntityInterface != null)
                        {
                            // Interfaces are removed by InterfaceTypeName rather than by element
                            // name.
                            this.model.Entities[changedElement.Parent.Name].RemoveImplementedInterface(modelEntityInterface.InterfaceTypeName);
                        }

                        if (changedElement is Actions.ModelAction)
                        {
                            this.model.Actions.Remove(changedElement.Name);
                        }

                        if (changedElement is EntityView)
                        {
                            this.model.EntityViews.Remove(changedElement.Name);
                        }

                        NamedSetDefinition namedSetDefinition = changedElement as NamedSetDefinition;
                        if (namedSetDefinition != null)
                        {
                            this.model.NamedSetDefinitions.Remove(namedSetDefinition.Name);
                        }

                        Culture culture = changedElement as Culture;
                        if (culture != null)
                        {
                            this.model.Cultures.Remove(culture.Name);
                        }

                        // A permission can belong to an entity, property, relation, action, view
                        // or the model itself. Each possible parent type is tried, and the name is
                        // removed from that parent's Permissions.
                        Permission permission = changedElement as Permission;
                        if (permission != null)
                        {
                            ModelEntityBase parentEntity = permission.Parent as ModelEntityBase;
                            if (parentEntity != null)
                            {
                                parentEntity.Permissions.Remove(permission.Name);
                            }

                            ModelProperty parentProperty = permission.Parent as ModelProperty;
                            if (parentProperty != null)
                            {
                                parentProperty.Permissions.Remove(permission.Name);
                            }

                            RelationBase parentRelation = permission.Parent as RelationBase;
                            if (parentRelation != null)
                            {
                                parentRelation.Permissions.Remove(permission.Name);
                            }

                            Actions.ModelAction parentAction = permission.Parent as Actions.ModelAction;
                            if (parentAction != null)
                            {
                                parentAction.Permissions.Remove(permission.Name);
                            }

                            EntityView parentView = permission.Parent as EntityView;
                            if (parentView != null)
                            {
                                parentView.Permissions.Remove(permission.Name);
                            }

                            Model parentModel = permission.Parent as Model;
                            if (parentModel != null)
                            {
                                parentModel.Permissions.Remove(permission.Name);
                            }
                        }

                        // All removals stay in memory until this point, where the whole model is
                        // saved with the partner's replica id; this save runs once per deleted
                        // element.
                        this.context.SaveModel(this.model, SyncPartnerReplicaId);
                    }

                    break;
            }
        }

        /// <summary>
        /// Does not use the knowledge passed by the engine. Instead it stores the session version
        /// as an anchor, keyed by the metadata uuid of the ModelEntity type. A Client partner
        /// records the server version as last received, and a Server partner records the client
        /// version as last sent; both go through the client data context.
        /// </summary>
        public void StoreKnowledgeForScope(SyncKnowledge knowledge, ForgottenKnowledge forgottenKnowledge)
        {
            Guid entityMetadataUuid = this.model.GetElementUuidForModelElementType(typeof(ModelEntity));

            switch (this.partnerType)
            {
                case PartnerType.Client:
                    this.syncSession.ClientDataContext.DbClient.SetLastReceivedAnchor(this.syncSession.ServerVersion, entityMetadataUuid);
                    break;

                case PartnerType.Server:
                    this.syncSession.ClientDataContext.DbClient.SetLastSentAnchor(this.syncSession.ClientVersion, entityMetadataUuid);
                    break;
            }
        }

        public bool TryGetDestinationVersion(ItemChange sourceChange, out ItemChange destinationVersion)
        {
            // Uses the same side selection as the constructor: the model of the side this applier
            // writes to.
            Model model = (this.partnerType == PartnerType.Client) ? this.syncSession.ClientModel : this.syncSession.ServerModel;

            // The item id combines an element-type metadata uuid with the element's own uuid. Both
            // parts are needed: the first picks the collections to search, the second finds the
            // element in them.
            Guid elementMetadataUuid = DaldaViaSyncId.GetEntityUuid(sourceChange.ItemId);
            Guid objectUuid = DaldaViaSyncId.GetObjectUuid(sourceChange.ItemId);
            ModelElement destinationElement = GetModelElement(model, elementMetadataUuid, objectUuid);

            if (destinationElement == null)
            {
                // When no live element exists, the type's model element supplies the name for a
                // DeadOf query. That query searches deleted objects for one whose SYS_DeadUuid
                // equals the object uuid.
                ModelElement sourceModelElement = model.GetElementForModelElementUuid(elementMetadataUuid);
                EntityObject deadObject = context.SelectSingle("From X In DeadOf(" + sourceModelElement.Name + ") Where X.SYS_DeadUuid = @SourceObjectUuid Select X", new QueryParameter[] { new QueryParameter("@SourceObjectUuid", objectUuid) });

                if (deadObject != null)
                {
                    // A found deleted object is reported as a Deleted change, so the engine
                    // compares against the deletion instead of treating the item as new. Replica
                    // key 0 refers to the local replica in Sync Framework's replica key map.
                    destinationVersion = new ItemChange(this.IdFormats, new SyncId(this.ReplicaId), sourceChange.ItemId, ChangeKind.Deleted, new SyncVersion(0, deadObject.CreationVersion), new SyncVersion(0, deadObject.LastUpdateVersion));

                    return true;
                }

                // When the element is neither live nor deleted, returning false tells the engine
                // the item is unknown on this side, for example an element created only on the
                // other side.
                destinationVersion = null;

                return false;
            }
            else
            {
                // A live element is reported as an Update carrying its creation and last update
                // versions from this side.
                destinationVersion = new ItemChange(this.IdFormats, new SyncId(this.ReplicaId), sourceChange.ItemId, ChangeKind.Update, new SyncVersion(0, destinationElement.CreationVersion), new SyncVersion(0, destinationElement.LastUpdateVersion));

                return true;
            }
        }

        /// <summary>
        /// Dispatches on the metadata uuid of each supported element type and searches only the
        /// collections that type can live in. A match counts only when exactly one element in the
        /// searched collection has the uuid. Zero or several matches give null; for child types,
        /// the search moves on to the next entity instead. An unknown metadata uuid throws
        /// ArgumentException.
        /// </summary>
        private static ModelElement GetModelElement(Model model, Guid elementMetadataUuid, Guid elementUuid)
        {
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(ModelEntity)))
            {
                IEnumerable<ModelEntityBase> modelEntities = model.Entities.Where(e => e.ElementGuid == elementUuid);

                if (modelEntities.Count() == 1)
                {
                    return modelEntities.First();
                }
                else
                {
                    return null;
                }
            }
            else if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(ModelProperty)))
            {
                foreach (ModelEntityBase entity in model.Entities)
                {
                    IEnumerable<ModelProperty> modelProperties = entity.Properties.Where(p => p.ElementGuid == elementUuid);

                    if (modelProperties.Count() == 1)
                    {
                        return modelProperties.First();
                    }
                }

                return null;
            }
            else if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(RelationBase)))
            {
                foreach (ModelEntityBase entity in model.Entities)
                {
                    // AllRelations is searched, so both logical and plain relations of each entity
                    // are found through the single RelationBase metadata uuid.
                    IEnumerable<RelationBase> relations = entity.AllRelations.Where(p => p.ElementGuid == elementUuid);

                    if (relations.Count() == 1)
                    {
                        return relations.First();
                    }
                }

                return null;
            }
            else if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(ValidationRule)))
            {
                foreach (ModelEntityBase entity in model.Entities)
                {
                    IEnumerable<ValidationRule> validationRules = entity.ValidationRules.Where(p => p.ElementGuid == elementUuid);

                    if (validationRules.Count() == 1)
                    {
                        return validationRules.First();
                    }
                }

                return null;
            }
            else if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(Triggers.Trigger)))
            {
                foreach (ModelEntityBase entity in model.Entities)
                {
                    IEnumerable<Triggers.Trigger> triggers = entity.Triggers.Where(p => p.ElementGuid == elementUuid);

                    if (triggers.Count() == 1)
                    {
                        return triggers.First();
                    }
                }

                return null;
            }
            else if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(ModelEntityInterface)))
            {
                foreach (ModelEntityBase entity in model.Entities)
                {
                    IEnumerable<ModelEntityInterface> modelEntityInterfaces = entity.ImplementedInterfaces.Where(p => p.ElementGuid == elementUuid);

                    if (modelEntityInterfaces.Count() == 1)
                    {
                        return modelEntityInterfaces.First();
                    }
                }

                return null;
            }
            else if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(Actions.ModelAction)))
            {
                IEnumerable<Actions.ModelAction> modelActions = model.Actions.Where(p => p.ElementGuid == elementUuid);

                if (modelActions.Count() == 1)
                {
                    return modelActions.First();
                }
                else
                {
                    return null;
                }
            }
            else if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(Culture)))
            {
                IEnumerable<Culture> modelCultures = model.Cultures.Where(p => p.ElementGuid == elementUuid);

                if (modelCultures.Count() == 1)
                {
                    return modelCultures.First();
                }
                else
                {
                    return null;
                }
            }
            else if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(EntityView)))
            {
                IEnumerable<EntityView> modelViews = model.EntityViews.Where(p => p.ElementGuid == elementUuid);

                if (modelViews.Count() == 1)
                {
                    return modelViews.First();
                }
                else
                {
                    return null;
                }
            }
            else if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(NamedSetDefinition)))
            {
                IEnumerable<NamedSetDefinition> modelNamedSetDefinitions = model.NamedSetDefinitions.Where(s => s.ElementGuid == elementUuid);

                if (modelNamedSetDefinitions.Count() == 1)
                {
                    return modelNamedSetDefinitions.First();
                }
                else
                {
                    return null;
                }
            }
            else if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(Permission)))
            {
                // Gathers every permission in the model from entities, properties, relations,
                // actions, views and the model itself. Union drops duplicates by default equality,
                // so one permission reached twice still counts once for the exactly-one test.
                IEnumerable<Permission> permissions = model.Entities
                                                           .SelectMany(e => e.Permissions)
                                                           .Union(model.Entities.SelectMany(e => e.Properties).SelectMany(p => p.Permissions)
                                                                      .Union(model.Entities.SelectMany(e => e.AllRelations).SelectMany(r => r.Permissions))
                                                                      .Union(model.Actions.SelectMany(a => a.Permissions))
                                                                      .Union(model.EntityViews.SelectMany(e => e.Permissions))
                                                                      .Union((IEnumerable<Permission>)model.Permissions))
                                                           .Where(p => p.ElementGuid == elementUuid);

                if (permissions.Count() == 1)
                {
                    return permissions.First();
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // Reached for a metadata uuid that matches none of the types above.
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} is an unknown element metadata uuid", elementMetadataUuid.ToString()));
            }
        }
    }
}
