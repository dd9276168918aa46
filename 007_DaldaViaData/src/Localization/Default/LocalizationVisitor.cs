/*
 * Looks up, in a DefaultLocalizer, the StringLocalizer that holds the localized texts of whatever
 * model element accepts this visitor. Every visit writes its result to FriendlyName; permissions
 * and validation rules also write to Message. Callers read both properties after the visit. All
 * lookups use TryGetLocalizer, so nothing is ever created. A miss at any level leaves the
 * properties holding what an earlier visit stored. Elements nested under an entity are found
 * through their parent entity's name. Permissions work differently: their parent accepts a
 * delegate visitor that picks the lookup path for that parent kind.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.Localization.Default
{
    public class LocalizationVisitor : ModelElementVisitorBase
    {
        /// <summary>
        /// The localizer is only searched here, never changed. Its collections are read with
        /// TryGetLocalizer and never through the creating indexer.
        /// </summary>
        private DefaultLocalizer localizer;

        public LocalizationVisitor(DefaultLocalizer localizer)
        {
            this.localizer = localizer;
        }

        /// <summary>
        /// Only a successful lookup sets this; a failed one keeps the value from the previous
        /// visit.
        /// </summary>
        public StringLocalizer FriendlyName { get; private set; }

        /// <summary>
        /// Only permissions and validation rules set this, from their ErrorMessage. Visiting any
        /// other element leaves it as it was.
        /// </summary>
        public StringLocalizer Message { get; private set; }

        /// <summary>
        /// Named set definitions are top-level entries, keyed by their own name.
        /// </summary>
        public override void Visit(NamedSetDefinition namedSetDefinition)
        {
            NamedSetDefinitionLocalizer nsdLocalizer = null;
            if (localizer.NamedSetDefinitions.TryGetLocalizer(namedSetDefinition.Name, out nsdLocalizer))
            {
                this.FriendlyName = nsdLocalizer.FriendlyName;
            }
        }

        /// <summary>
        /// Entities are top-level entries, keyed by entity name.
        /// </summary>
        public override void Visit(ModelEntityBase modelEntityBase)
        {
            EntityLocalizer entityLocalizer = null;
            if (this.localizer.Entities.TryGetLocalizer(modelEntityBase.Name, out entityLocalizer))
            {
                this.FriendlyName = entityLocalizer.FriendlyName;
            }
        }

        public override void Visit(ValidationRule validationRule)
        {
            // A validation rule is found through its parent entity. If the parent is not a
            // ModelEntityBase, nothing is set.
            ModelEntityBase modelEntityBase = validationRule.Parent as ModelEntityBase;
            if (modelEntityBase != null)
            {
                EntityLocalizer entityLocalizer = null;
                if (localizer.Entities.TryGetLocalizer(modelEntityBase.Name, out entityLocalizer))
                {
                    ValidationRuleLocalizer validationRuleLocalizer = null;
                    if (entityLocalizer.ValidationRules.TryGetLocalizer(validationRule.Name, out validationRuleLocalizer))
                    {
                        this.FriendlyName = validationRuleLocalizer.FriendlyName;
                        this.Message = validationRuleLocalizer.ErrorMessage;
                    }
                }
            }
        }

        /// <summary>
        /// The lookup path depends on who owns the permission. For example, take a permission
        /// "Read" on property "Title" of entity "Book". The parent is a ModelProperty, so the
        /// property overload of RetrievePermissionText runs. It resolves Entities["Book"], then
        /// Properties["Title"], then Permissions["Read"], and sets both FriendlyName and Message.
        /// </summary>
        public override void Visit(Permission permission)
        {
            // Only the six parent kinds listed have a handler. A permission whose parent is of any
            // other kind gets no lookup from this visitor.
            permission.Parent.Accept(new ModelElementDelegateVisitor()
            {
                OnModelEntityBase = (modelEntity) => RetrievePermissionText(modelEntity, permission) ,

                OnRelation = (relation) => RetrievePermissionText(relation, permission),

                OnLogicalRelation = (logicalRelation) => RetrievePermissionText(logicalRelation, permission),

                OnModelProperty = (property) => RetrievePermissionText(property, permission),

                OnEntityView = (entityView) => RetrievePermissionText(entityView, permission),

                OnModelAction = (action) => RetrievePermissionText(action, permission)
            });
        }

        public override void Visit(ModelProperty property)
        {
            // A property is resolved through the entity that owns it. Parents of any other type
            // are ignored.
            ModelEntityBase modelEntityBase = property.Parent as ModelEntityBase;
            if (modelEntityBase != null)
            {
                EntityLocalizer entityLocalizer = null;
                if (localizer.Entities.TryGetLocalizer(modelEntityBase.Name, out entityLocalizer))
                {
                    PropertyLocalizer propertyLocalizer = null;
                    if (entityLocalizer.Properties.TryGetLocalizer(property.Name, out propertyLocalizer))
                    {
                        this.FriendlyName = propertyLocalizer.FriendlyName;
                    }
                }
            }
        }

        /// <summary>
        /// Only the relation's forward friendly name is exposed. Its back-reference name is not
        /// read here.
        /// </summary>
        public override void Visit(Relation relation)
        {
            ModelEntityBase modelEntityBase = relation.Parent as ModelEntityBase;
            if (modelEntityBase != null)
            {
                EntityLocalizer entityLocalizer = null;
                if (localizer.Entities.TryGetLocalizer(modelEntityBase.Name, out entityLocalizer))
                {
                    RelationLocalizer relationLocalizer = null;
                    if (entityLocalizer.Relations.TryGetLocalizer(relation.Name, out relationLocalizer))
                    {
                        this.FriendlyName = relationLocalizer.FriendlyName;
                    }
                }
            }
        }

        /// <summary>
        /// Logical relations live in their own LogicalRelations collection, separate from
        /// Relations, even under the same entity.
        /// </summary>
        public override void Visit(LogicalRelation logicalRelation)
        {
            ModelEntityBase modelEntityBase = logicalRelation.Parent as ModelEntityBase;
            if (modelEntityBase != null)
            {
                EntityLocalizer entityLocalizer = null;
                if (localizer.Entities.TryGetLocalizer(modelEntityBase.Name, out entityLocalizer))
                {
                    LogicalRelationLocalizer relationLocalizer = null;
                    if (entityLocalizer.LogicalRelations.TryGetLocalizer(logicalRelation.Name, out relationLocalizer))
                    {
                        this.FriendlyName = relationLocalizer.FriendlyName;
                    }
                }
            }
        }

        /// <summary>
        /// Entity views are top-level entries, keyed by view name.
        /// </summary>
        public override void Visit(EntityView entityView)
        {
            EntityViewLocalizer entityViewLocalizer = null;
            if (localizer.EntityViews.TryGetLocalizer(entityView.Name, out entityViewLocalizer))
            {
                this.FriendlyName = entityViewLocalizer.FriendlyName;
            }
        }

        /// <summary>
        /// Actions are top-level entries, keyed by action name.
        /// </summary>
        public override void Visit(ModelAction modelAction)
        {
            ActionLocalizer actionLocalizerLocalizer = null;
            if (localizer.Actions.TryGetLocalizer(modelAction.Name, out actionLocalizerLocalizer))
            {
                this.FriendlyName = actionLocalizerLocalizer.FriendlyName;
            }
        }

        /// <summary>
        /// For a permission attached directly to an entity, the permission is looked up on the
        /// entity localizer itself.
        /// </summary>
        private void RetrievePermissionText(ModelEntityBase modelEntityBase, Permission permission)
        {
            EntityLocalizer entityLocalizer = null;
            if (localizer.Entities.TryGetLocalizer(modelEntityBase.Name, out entityLocalizer))
            {
                RetrievePermissionFriendlyName(entityLocalizer, permission.Name);
            }
        }

        /// <summary>
        /// The relation is found under its parent entity; the permission is then looked up on the
        /// relation localizer.
        /// </summary>
        private void RetrievePermissionText(Relation relation, Permission permission)
        {
            ModelEntityBase modelEntityBase = relation.Parent as ModelEntityBase;
            if (modelEntityBase != null)
            {
                EntityLocalizer entityLocalizer = null;
                if (localizer.Entities.TryGetLocalizer(modelEntityBase.Name, out entityLocalizer))
                {
                    RelationLocalizer relationLocalizer = null;
                    if (entityLocalizer.Relations.TryGetLocalizer(relation.Name, out relationLocalizer))
                    {
                        RetrievePermissionFriendlyName(relationLocalizer, permission.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the Relation overload, but searches the LogicalRelations collection.
        /// </summary>
        private void RetrievePermissionText(LogicalRelation logicalRelation, Permission permission)
        {
            ModelEntityBase modelEntityBase = logicalRelation.Parent as ModelEntityBase;
            if (modelEntityBase != null)
            {
                EntityLocalizer entityLocalizer = null;
                if (localizer.Entities.TryGetLocalizer(modelEntityBase.Name, out entityLocalizer))
                {
                    LogicalRelationLocalizer logicalRelationLocalizer = null;
                    if (entityLocalizer.LogicalRelations.TryGetLocalizer(logicalRelation.Name, out logicalRelationLocalizer))
                    {
                        RetrievePermissionFriendlyName(logicalRelationLocalizer, permission.Name);
                    }
                }
            }
        }

        /// <summary>
        /// The property is found under its parent entity; the permission is then looked up on the
        /// property localizer.
        /// </summary>
        private void RetrievePermissionText(ModelProperty property, Permission permission)
        {
            ModelEntityBase modelEntityBase = property.Parent as ModelEntityBase;
            if (modelEntityBase != null)
            {
                EntityLocalizer entityLocalizer = null;
                if (localizer.Entities.TryGetLocalizer(modelEntityBase.Name, out entityLocalizer))
                {
                    PropertyLocalizer propertyLocalizer = null;
                    if (entityLocalizer.Properties.TryGetLocalizer(property.Name, out propertyLocalizer))
                    {
                        RetrievePermissionFriendlyName(propertyLocalizer, permission.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Entity views are top-level, so only one lookup is needed before the permission.
        /// </summary>
        private void RetrievePermissionText(EntityView entityView, Permission permission)
        {
            EntityViewLocalizer entityViewLocalizer = null;
            if (localizer.EntityViews.TryGetLocalizer(entityView.Name, out entityViewLocalizer))
            {
                RetrievePermissionFriendlyName(entityViewLocalizer, permission.Name);
            }
        }

        /// <summary>
        /// Actions are top-level, so only one lookup is needed before the permission.
        /// </summary>
        private void RetrievePermissionText(ModelAction action, Permission permission)
        {
            ActionLocalizer actionLocalizer = null;
            if (localizer.Actions.TryGetLocalizer(action.Name, out actionLocalizer))
            {
                RetrievePermissionFriendlyName(actionLocalizer, permission.Name);
            }
        }

        /// <summary>
        /// Final step shared by every permission path. A permission localizer holds both a friendly
        /// name and an error message, so both properties are set together here.
        /// </summary>
        private void RetrievePermissionFriendlyName(PermissionedElementLocalizer permissionedElementLocalizer, string permissionName)
        {
            PermissionLocalizer permissionLocalizer = null;
            if (permissionedElementLocalizer.Permissions.TryGetLocalizer(permissionName, out permissionLocalizer))
            {
                this.FriendlyName = permissionLocalizer.FriendlyName;
                this.Message = permissionLocalizer.ErrorMessage;
            }
        }
    }
}
