/*
 * Applies incoming model-element changes (entities, properties, relations, rules, triggers,
 * interfaces, actions, views, named sets, cultures and permissions) to one side of a sync session,
 * acting as the framework's change-applier target. The constructor picks that side's data context
 * and model from the session by partner type, and the other members work against that choice.
 * TryGetDestinationVersion reports the local version of an incoming item, looking for a live
 * element through GetModelElement and otherwise for a dead record. SaveItemChange creates, updates
 * or deletes the element. StoreKnowledgeForScope records the session anchor instead of storing the
 * knowledge object.
 */
using Microsoft.Synchronization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.Sync
{
    internal sealed class ModelElementChangeApplier : INotifyingChangeApplierTarget
    {
        private SyncIdFormatGroup syncIdFormatGroup;
        /// <summary>
        /// Data context of the side being written to. SaveItemChange has a parameter with the same
        /// name, so the field is reached there as this.context.
        /// </summary>
        private DataContext context;
        private Model model;
        private SyncSession syncSession;
        private PartnerType partnerType;

        public ModelElementChangeApplier(SyncSession syncSession, PartnerType partnerType, SyncIdFormatGroup syncIdFormatGroup)
        {
            this.syncSession = syncSession;
            this.partnerType = partnerType;
            // Client selects the client context and model; any other partner type selects the
            // server's.
            context = (partnerType == PartnerType.Client) ? syncSession.ClientDataContext : syncSession.ServerDataContext;
            model = (partnerType == PartnerType.Client) ? syncSession.ClientModel : syncSession.ServerModel;
            this.syncIdFormatGroup = syncIdFormatGroup;
        }

        public SyncIdFormatGroup IdFormats
        {
            get {
                return syncIdFormatGroup;
            }
        }

        public Guid SyncPartnerReplicaId
        {
            get {
                // Returns the other side's replica id. For a Client applier this is
                // ServerReplicaId, while ReplicaId gives ClientReplicaId.
                return (partnerType == PartnerType.Client) ? syncSession.ServerReplicaId : syncSession.ClientReplicaId;
            }
        }

        public Guid ReplicaId
        {
            get {
                return (partnerType == PartnerType.Client) ? syncSession.ClientReplicaId : syncSession.ServerReplicaId;
            }
        }

        public IChangeDataRetriever GetDataRetriever()
        {
            throw new NotSupportedException();
        }

        public ulong GetNextTickCount()
        {
            // The database's current version serves as the tick count, so ticks follow the store's
            // own versioning.
            return context.DbClient.GetCurrentVersion();
        }

        /// <summary>
        /// Only whole-item saves are handled here; change-unit saves and conflict storage throw
        /// NotSupportedException.
        /// </summary>
        public void SaveChangeWithChangeUnits(ItemChange change, SaveChangeWithChangeUnitsContext context)
        {
            throw new NotSupportedException();
        }

        public void SaveConflict(ItemChange conflictingChange, object conflictingChangeData, SyncKnowledge conflictingChangeKnowledge)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Handles Create, UpdateVersionAndData and DeleteAndStoreTombstone; any other action falls
        /// through every branch and changes nothing.
        /// </summary>
        public void SaveItemChange(SaveChangeAction saveChangeAction, ItemChange change, SaveChangeContext context)
        {
            if (saveChangeAction == SaveChangeAction.Create)
            {
                // ChangeData holds the ModelElement object supplied by the source's data
                // retriever, so the cast fails if anything else is loaded.
                var modelElement = (ModelElement)context.ChangeData;

                var operation = new CreateOperation(modelElement);
                // The operation is run with the partner's replica id, which marks the change as
                // coming from the other side.
                this.context.DbClient.ExecuteOperation(operation, SyncPartnerReplicaId);
            }
            else if (saveChangeAction == SaveChangeAction.UpdateVersionAndData)
            {
                var modelElement = (ModelElement)context.ChangeData;
                
                var operation = new UpdateOperation(modelElement);
                this.context.DbClient.ExecuteOperation(operation, SyncPartnerReplicaId);
            }
            else if (saveChangeAction == SaveChangeAction.DeleteAndStoreTombstone)
            {
                // The item id packs a type uuid and an object uuid; only the object uuid is used
                // to find the element in this side's model.
                var modelElement = model.GetModelElementByUuid(DaldaViaSyncId.GetObjectUuid(change.ItemId));
                if (modelElement == null)
                {
                    // A missing element means there is nothing to remove. The method returns
                    // before SaveModel, so the model is not saved.
                    return; // already deleted
                }
                // These are separate ifs rather than else-ifs, so an element matching several of
                // the tested types is removed from each matching collection.
                if (modelElement is ModelEntity)
                {
                    model.Entities.Remove(modelElement.Name);
                }
                if (modelElement is ModelProperty)
                {
                    // Child elements are removed through their owning entity, looked up again by
                    // the parent's name in model.Entities, so the parent must still be registered
                    // under that name.
                    model.Entities[modelElement.Parent.Name].Properties.Remove(modelElement.Name);
                }
                // Relations with no parent are skipped. LogicalRelation is tested before Relation,
                // so only one of the two collections is touched.
                if (modelElement is RelationBase && modelElement.Parent != null)
                {
                    if (modelElement is LogicalRelation)
                    {
                        model.Entities[modelElement.Parent.Name].LogicalRelations.Remove(modelElement.Name);
                    }
                    else if (modelElement is Relation)
                    {
                        model.Entities[modelElement.Parent.Name].Relations.Remove(modelElement.Name);
                    }
                }
                if (modelElement is ValidationRule)
                {
                    model.Entities[modelElement.Parent.Name].ValidationRules.Remove(modelElement.Name);
                }
                if (modelElement is Trigger)
                {
                    model.Entities[modelElement.Parent.Name].Triggers.Remove(modelElement.Name);
                }
                // Implemented interfaces are removed by interface type name, not by the element's
                // Name.
                var implementedInterface = modelElement as ModelEntityInterface;
                if (implementedInterface != null)
                {
                    model.Entities[modelElement.Parent.Name].RemoveImplementedInterface(implementedInterface.InterfaceTypeName);
                }
                if (modelElement is ModelAction)
                {
                    model.Actions.Remove(modelElement.Name);
                }
                if (modelElement is EntityView)
                {
                    model.EntityViews.Remove(modelElement.Name);
                }
                var namedSetDefinition = modelElement as NamedSetDefinition;
                if (namedSetDefinition != null)
                {
                    model.NamedSetDefinitions.Remove(namedSetDefinition.Name);
                }
                var culture = modelElement as Culture;
                if (culture != null)
                {
                    model.Cultures.Remove(culture.Name);
                }
                // A permission can hang off an entity, property, relation, action, view or the model itself;
                // whichever of these the parent is, the permission is removed from that owner's
                // collection.
                var permission = modelElement as Permission;
                if (permission != null)
                {
                    var entityBase = permission.Parent as ModelEntityBase;
                    if (entityBase != null)
                    {
                        entityBase.Permissions.Remove(permission.Name);
                    }
                    var modelProperty = permission.Parent as ModelProperty;
                    if (modelProperty != null)
                    {
                        modelProperty.Permissions.Remove(permission.Name);
                    }
                    var relation = permission.Parent as RelationBase;
                    if (relation != null)
                    {
                        relation.Permissions.Remove(permission.Name);
                    }
                    var action = permission.Parent as ModelAction;
                    if (action != null)
                    {
                        action.Permissions.Remove(permission.Name);
                    }
                    var view = permission.Parent as EntityView;
                    if (view != null)
                    {
                        view.Permissions.Remove(permission.Name);
                    }
                    var modelTest = permission.Parent as Model;
                    if (modelTest != null)
                    {
                        modelTest.Permissions.Remove(permission.Name);
                    }
                }
                // After the removals, the whole model is saved in one call, tagged with the
                // partner's replica id.
                this.context.SaveModel(model, SyncPartnerReplicaId);
            }
        }

        /// <summary>
        /// The knowledge arguments are not stored. Instead an anchor keyed by the ModelEntity type
        /// uuid is written, and in both cases it goes through the client data context's DbClient.
        /// </summary>
        public void StoreKnowledgeForScope(SyncKnowledge knowledge, ForgottenKnowledge forgottenKnowledge)
        {
            var uuid = model.GetElementUuidForModelElementType(typeof(ModelEntity));
            switch (partnerType)
            {
                case PartnerType.Client:
                    // Client side: the server's session version becomes the last received anchor.
                    syncSession.ClientDataContext.DbClient.SetLastReceivedAnchor(syncSession.ServerVersion, uuid);
                    break;

                case PartnerType.Server:
                    // Server side: the client's session version becomes the last sent anchor.
                    syncSession.ClientDataContext.DbClient.SetLastSentAnchor(syncSession.ClientVersion, uuid);
                    break;
            }
        }

        public bool TryGetDestinationVersion(ItemChange sourceChange, out ItemChange destinationVersion)
        {
            var contextModel = (partnerType == PartnerType.Client) ? syncSession.ClientModel : syncSession.ServerModel;
            var elementMetadataUuid = DaldaViaSyncId.GetEntityUuid(sourceChange.ItemId);
            var elementUuid = DaldaViaSyncId.GetObjectUuid(sourceChange.ItemId);

            // Looks for a live element matching the item's type uuid and object uuid. An unknown
            // type uuid makes GetModelElement throw ArgumentException.
            var element = GetModelElement(contextModel, elementMetadataUuid, elementUuid);

            if (element == null)
            {
                var elementType = contextModel.GetElementForModelElementUuid(elementMetadataUuid);
                // When no live element is found, the DeadOf query for that element type is
                // searched for a record whose SYS_DeadUuid matches the object uuid.
                var dead = context.SelectSingle(string.Format(CultureInfo.InvariantCulture, "From X In DeadOf({0}) Where X.SYS_DeadUuid = @SourceObjectUuid Select X", elementType.Name),
                    new[] { new QueryParameter("@SourceObjectUuid", elementUuid) }, null);
                if(dead == null)
                {
                    // Neither a live element nor a dead record exists, so the item is reported as
                    // unknown to this replica.
                    destinationVersion = null;
                    return false;
                }

                // A dead record is reported as a Deleted change. Both versions use replica key 0
                // with the record's stored creation and last-update version as ticks.
                destinationVersion = new ItemChange(IdFormats, new SyncId(ReplicaId), sourceChange.ItemId, ChangeKind.Deleted, new SyncVersion(0, dead.CreationVersion), new SyncVersion(0, dead.LastUpdateVersion));
                return true;
            }

            // A live element is reported as an Update, with versions built the same way from the
            // element's CreationVersion and LastUpdateVersion.
            destinationVersion = new ItemChange(IdFormats, new SyncId(ReplicaId), sourceChange.ItemId, ChangeKind.Update, new SyncVersion(0, element.CreationVersion), new SyncVersion(0, element.LastUpdateVersion));
            return true;
        }

        /// <summary>
        /// Chooses the collection to search by comparing the type uuid with each known element
        /// type's uuid in turn. A match counts only if it is unique: zero or several hits give
        /// null.
        /// </summary>
        private static ModelElement GetModelElement(Model model, Guid elementMetadataUuid, Guid elementUuid)
        {
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(ModelEntity)))
            {
                var entities = model.Entities.Where(e => e.ElementGuid == elementUuid);
                // For example, two entities sharing the same ElementGuid make this return null
                // rather than either entity.
                return (entities.Count() == 1) ? entities.First() : null;
            }
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(ModelProperty)))
            {
                // Per-entity searches return from the first entity holding exactly one match. An
                // entity with duplicates is skipped, and the search goes on to the next entity.
                foreach (var entity in model.Entities)
                {
                    var properties = entity.Properties.Where(p => p.ElementGuid == elementUuid);
                    if (properties.Count() == 1)
                    {
                        return properties.First();
                    }
                }
                return null;
            }
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(RelationBase)))
            {
                foreach (var entity in model.Entities)
                {
                    // AllRelations is searched here, so both kinds of relation are found under the
                    // single RelationBase type uuid.
                    var relations = entity.AllRelations.Where(p => p.ElementGuid == elementUuid);
                    if (relations.Count() == 1)
                    {
                        return relations.First();
                    }
                }
                return null;
            }
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(ValidationRule)))
            {
                foreach (var entity in model.Entities)
                {
                    var validationRules = entity.ValidationRules.Where(p => p.ElementGuid == elementUuid);
                    if (validationRules.Count() == 1)
                    {
                        return validationRules.First();
                    }
                }
                return null;
            }
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(Trigger)))
            {
                foreach (var entity in model.Entities)
                {
                    var triggers = entity.Triggers.Where(p => p.ElementGuid == elementUuid);
                    if (triggers.Count() == 1)
                    {
                        return triggers.First();
                    }
                }
                return null;
            }
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(ModelEntityInterface)))
            {
                foreach (var entity in model.Entities)
                {
                    var implementedInterfaces = entity.ImplementedInterfaces.Where(p => p.ElementGuid == elementUuid);
                    if (implementedInterfaces.Count() == 1)
                    {
                        return implementedInterfaces.First();
                    }
                }
                return null;
            }
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(ModelAction)))
            {
                var modelActions = model.Actions.Where(p => p.ElementGuid == elementUuid);
                return (modelActions.Count() == 1) ? modelActions.First() : null;
            }
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(Culture)))
            {
                var cultures = model.Cultures.Where(p => p.ElementGuid == elementUuid);
                return (cultures.Count() == 1) ? cultures.First() : null;
            }
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(EntityView)))
            {
                var views = model.EntityViews.Where(p => p.ElementGuid == elementUuid);
                return (views.Count() == 1) ? views.First() : null;
            }
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(NamedSetDefinition)))
            {
                var sets = model.NamedSetDefinitions.Where(s => s.ElementGuid == elementUuid);
                return (sets.Count() == 1) ? sets.First() : null;
            }
            if (elementMetadataUuid == model.GetElementUuidForModelElementType(typeof(Permission)))
            {
                var properties = model.Entities.SelectMany(e => e.Properties);
                var relations = model.Entities.SelectMany(e => e.AllRelations);
                var actions = model.Actions;
                var views = model.EntityViews;
                // Permissions from entities, properties, relations, actions, views and the model
                // itself are merged with Union, which drops repeated equal items before the
                // single-match test.
                var correctPermissions = model.Entities.SelectMany(e => e.Permissions)
                    .Union(properties.SelectMany(p => p.Permissions))
                    .Union(relations.SelectMany(r => r.Permissions))
                    .Union(actions.SelectMany(a => a.Permissions))
                    .Union(views.SelectMany(e => e.Permissions))
                    .Union(model.Permissions)
                    .Where(p => p.ElementGuid  == elementUuid);
                return (correctPermissions.Count() == 1) ? correctPermissions.First() : null;
            }
            // Any type uuid not handled above is rejected with an exception rather than a null
            // result.
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} is an unknown element metadata uuid", elementMetadataUuid.ToString()));
        }
    }
}
