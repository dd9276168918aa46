/*
 * Checks that a data model's elements have localized text in a primary localizer, optionally
 * backed by a secondary one, and records a message for each gap it finds. Validate(Model) walks
 * non-system entities, actions, entity views and named set definitions. Each element overload then
 * descends into its children: properties, relations, logical relations, validation rules and
 * permissions. An element counts as present if either localizer holds an entry under its name, and
 * its children are checked only when it is present. Gaps are appended to the shared Result list,
 * which nothing here clears, so repeated runs accumulate messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Properties;
using DaldaVia.Data.Security;
using DaldaVia.Common;
using DaldaVia.Data.DataModel.Actions;

namespace DaldaVia.Data.Localization.Default
{
    /// <summary>
    /// Every Validate overload follows the same pattern: first test that an entry exists by name,
    /// then subtract the cultures covered by the primary and secondary localizers from Cultures,
    /// and report what is left.
    /// </summary>
    public class ModelLocalizationValidator
    {
        /// <summary>
        /// The secondary localizer is optional; when it is null, only the primary is consulted for
        /// both existence and culture coverage.
        /// </summary>
        public ModelLocalizationValidator(DefaultLocalizer localizer, IEnumerable<string> cultures,DefaultLocalizer secondaryLocalizer = null)
        {
            Localizer = localizer;
            SecondaryLocalizer = secondaryLocalizer;
            // ToArray snapshots the culture list, so later changes to the caller's sequence do not
            // affect checks. A null sequence throws here, because LINQ's ToArray rejects null.
            Cultures = cultures.ToArray();
            Result = new List<string>();
        }

        /// <summary>
        /// Cultures are compared with Except, so matching uses default string equality: "en-US" and
        /// "en-us" count as different cultures.
        /// </summary>
        public string[] Cultures { get; private set; }
        public DefaultLocalizer Localizer { get; private set; }
        public DefaultLocalizer SecondaryLocalizer { get; private set; }
        /// <summary>
        /// Holds one human-readable line per problem. Most missing-culture lines are formatted from
        /// resource strings, while missing-entry lines are plain English literals. Messages keep
        /// the order in which the walk finds them.
        /// </summary>
        public List<string> Result { get; private set; }

        /// <summary>
        /// Entity exclusion applies only to entities. Actions, entity views and named set
        /// definitions are always validated, whatever names are passed in excludedEntities.
        /// </summary>
        public void Validate(Model model, IEnumerable<string> excludedEntities = null)
        {
            // Entities owned by the system are skipped before any name-based exclusion is applied.
            IEnumerable<ModelEntityBase> entities = model.Entities.Where(e => e.Ownership != Ownership.System);

            if (excludedEntities != null)
            {
                // Names are loaded into a HashSet once, so each entity's exclusion test is a
                // constant-time lookup instead of a scan of the caller's sequence.
                var excluded = new HashSet<string>(excludedEntities);
                // The filter is lazy and runs during the foreach below, capturing the set built
                // above. Matching is by exact entity name.
                entities = entities.Where(e => !excluded.Contains(e.Name));
            }

            foreach (var entity in entities)
            {
                Validate(entity);
            }

            // Actions, entity views and named sets are checked after all entities, so their
            // messages follow the entity messages in Result.
            foreach (var action in model.Actions)
            {
                Validate(action);
            }

            foreach (var entityView in model.EntityViews)
            {
                Validate(entityView);
            }

            foreach (var namedSetDefinition in model.NamedSetDefinitions)
            {
                Validate(namedSetDefinition);
            }
        }

        /// <summary>
        /// Named set definitions have no children here, so only their FriendlyName cultures are
        /// checked.
        /// </summary>
        public void Validate(NamedSetDefinition namedSetDefinition)
        {
            if (Localizer.NamedSetDefinitions.ContainsLocalizer(namedSetDefinition.Name) ||
                (SecondaryLocalizer != null && SecondaryLocalizer.NamedSetDefinitions.ContainsLocalizer(namedSetDefinition.Name)))
            {
                // Example: with Cultures {"en","fi","sv"}, a primary FriendlyName holding "en" and
                // a secondary holding "fi", the first Except leaves {"fi","sv"} and the second
                // leaves {"sv"}, giving exactly one message. Except also yields distinct values,
                // so a culture listed twice in Cultures is reported once.
                var missing = Cultures.Except(Localizer.NamedSetDefinitions[namedSetDefinition.Name].FriendlyName.Cultures).ToArray();
                // The secondary is consulted only when the primary leaves gaps. Without a
                // secondary, every primary gap is reported as is.
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.NamedSetDefinitions[namedSetDefinition.Name].FriendlyName.Cultures).ToArray();
                }

                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_NamedSetIsMissingFriendlyName, namedSetDefinition.Name, "FriendlyName", culture));
                }
            }
            else
            {
                // A missing entry produces a single message, and no per-culture lines are added
                // for it.
                Result.Add(String.Format("NamedSetDefinition {0} is missing localization.", namedSetDefinition.Name));
            }
        }

        /// <summary>
        /// An entity view's own text is not checked here. Once its entry exists, only its
        /// permissions' error messages are validated.
        /// </summary>
        public void Validate(EntityView entityView)
        {
            if (Localizer.EntityViews.ContainsLocalizer(entityView.Name) ||
                (SecondaryLocalizer != null && SecondaryLocalizer.EntityViews.ContainsLocalizer(entityView.Name)))
            {
                foreach (var permission in entityView.Permissions)
                {
                    Validate(entityView, permission);
                }
            }
            else
            {
                Result.Add(String.Format("EntityView {0} is missing localization.", entityView.Name));
            }
        }

        /// <summary>
        /// Permissions are looked up under the view's entry in each localizer, and each permission
        /// needs ErrorMessage text in every culture.
        /// </summary>
        public void Validate(EntityView entityView, Security.Permission permission)
        {
            if (Localizer.EntityViews[entityView.Name].Permissions.ContainsLocalizer(permission.Name) ||
                (SecondaryLocalizer != null && SecondaryLocalizer.EntityViews[entityView.Name].Permissions.ContainsLocalizer(permission.Name)))
            {
                var missing = Cultures.Except(Localizer.EntityViews[entityView.Name].Permissions[permission.Name].ErrorMessage.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.EntityViews[entityView.Name].Permissions[permission.Name].ErrorMessage.Cultures).ToArray();
                }

                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_EntityViewPermissionIsMissingErrorMessage, entityView.Name, permission.Name, "ErrorMessage", culture));
                }
            }
            else
            {
                Result.Add(String.Format("EntityView {0}, permission {1} is missing localization.", entityView.Name, permission.Name));
            }
        }

        /// <summary>
        /// For an action, FriendlyName cultures are checked first, then each permission. So the
        /// action's own messages come before its permission messages.
        /// </summary>
        public void Validate(ModelAction action)
        {
            if (Localizer.Actions.ContainsLocalizer(action.Name) || 
                (SecondaryLocalizer != null && SecondaryLocalizer.Actions.ContainsLocalizer(action.Name)))
            {
                var missing = Cultures.Except(Localizer.Actions[action.Name].FriendlyName.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Actions[action.Name].FriendlyName.Cultures).ToArray();
                }

                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_ActionIsMissingFriendlyName, action.Name, "FriendlyName", culture));
                }

                foreach (var permission in action.Permissions)
                {
                    Validate(action, permission);
                }
            }
            else
            {
                Result.Add(String.Format("Action {0} is missing localization.", action.Name));
            }
        }

        /// <summary>
        /// Mirrors the entity-view permission check, but the path runs through the action's entry
        /// and its Permissions collection.
        /// </summary>
        public void Validate(DataModel.Actions.ModelAction action, DaldaVia.Data.Security.Permission permission)
        {
            if (Localizer.Actions[action.Name].Permissions.ContainsLocalizer(permission.Name) ||
                (SecondaryLocalizer != null && SecondaryLocalizer.Actions[action.Name].Permissions.ContainsLocalizer(permission.Name)))
            {
                var missing = Cultures.Except(Localizer.Actions[action.Name].Permissions[permission.Name].ErrorMessage.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Actions[action.Name].Permissions[permission.Name].ErrorMessage.Cultures).ToArray();
                }

                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_ActionPermissionIsMissingErrorMessage, action.Name, permission.Name, "ErrorMessage", culture));
                }
            }
            else
            {
                Result.Add(String.Format("Action {0}, permission {1} is missing localization.", action.Name, permission.Name));
            }
        }

        /// <summary>
        /// Child checks run in a fixed order: properties, relations, logical relations, validation
        /// rules, then entity permissions. Result keeps that order for each entity. If the entity's
        /// entry is missing, a single message stands for the whole subtree.
        /// </summary>
        public void Validate(ModelEntityBase entity)
        {
            if (Localizer.Entities.ContainsLocalizer(entity.Name) ||
                (SecondaryLocalizer != null && SecondaryLocalizer.Entities.ContainsLocalizer(entity.Name)))
            {
                var missing = Cultures.Except(Localizer.Entities[entity.Name].FriendlyName.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Entities[entity.Name].FriendlyName.Cultures).ToArray();
                }

                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_EntityIsMissingFriendlyName, entity.Name, "FriendlyName", culture));
                }

                // Each property check also descends into that property's permissions.
                foreach (var property in entity.Properties)
                {
                    Validate(entity, property);
                }

                foreach (var relation in entity.Relations)
                {
                    Validate(entity, relation);
                }

                foreach (var logicalRelation in entity.LogicalRelations)
                {
                    Validate(entity, logicalRelation);
                }

                foreach (var validationRule in entity.ValidationRules)
                {
                    Validate(entity, validationRule);
                }

                foreach (var permission in entity.Permissions)
                {
                    Validate(entity, permission);
                }
            }
            else
            {
                Result.Add(String.Format("Entity {0} is missing localization.", entity.Name));
            }
        }
        
        /// <summary>
        /// A property needs FriendlyName text in every culture. Its permissions are checked through
        /// the three-argument overload, which uses the entity-property-permission path.
        /// </summary>
        public void Validate(ModelEntityBase entity, ModelProperty property)
        {
            if (Localizer.Entities[entity.Name].Properties.ContainsLocalizer(property.Name) ||
                (SecondaryLocalizer != null && SecondaryLocalizer.Entities[entity.Name].Properties.ContainsLocalizer(property.Name)))
            {
                var missing = Cultures.Except(Localizer.Entities[entity.Name].Properties[property.Name].FriendlyName.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Entities[entity.Name].Properties[property.Name].FriendlyName.Cultures).ToArray();
                }
                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_EntityPropertyIsMissingFriendlyName, entity.Name, property.Name, "FriendlyName", culture));
                }

                foreach (var permission in property.Permissions)
                {
                    Validate(entity, property, permission);
                }
            }
            else
            {
                Result.Add(String.Format("Entity {0}, property {1} is missing localization.", entity.Name, property.Name));
            }
        }

        /// <summary>
        /// Relations carry two strings. FriendlyName and BackReferenceFriendlyName are each checked
        /// against every culture independently, so one culture can produce two messages for the
        /// same relation.
        /// </summary>
        public void Validate(ModelEntityBase entity, Relation relation)
        {
            if (Localizer.Entities[entity.Name].Relations.ContainsLocalizer(relation.Name)||
                (SecondaryLocalizer != null && SecondaryLocalizer.Entities[entity.Name].Relations.ContainsLocalizer(relation.Name)))
            {
                var missing = Cultures.Except(Localizer.Entities[entity.Name].Relations[relation.Name].FriendlyName.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Entities[entity.Name].Relations[relation.Name].FriendlyName.Cultures).ToArray();
                }
                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_EntityRelationIsMissingFriendlyName, entity.Name, relation.Name, "FriendlyName", culture));
                }

                // The missing array is recomputed from the full culture list, so the
                // back-reference check does not depend on the result of the FriendlyName check.
                missing = Cultures.Except(Localizer.Entities[entity.Name].Relations[relation.Name].BackReferenceFriendlyName.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Entities[entity.Name].Relations[relation.Name].BackReferenceFriendlyName.Cultures).ToArray();
                }
                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_EntityRelationIsMissingBackreferenceFriendlyName, entity.Name, relation.Name, "BackReferenceFriendlyName", culture));
                }

                foreach (var permission in relation.Permissions)
                {
                    Validate(entity, relation, permission);
                }
            }
            else
            {
                Result.Add(String.Format("Entity {0}, relation {1} is missing localization.", entity.Name, relation.Name));
            }
        }

        /// <summary>
        /// Logical relations are stored in a separate LogicalRelations collection, and only their
        /// FriendlyName is checked here.
        /// </summary>
        public void Validate(ModelEntityBase entity, LogicalRelation relation)
        {
            if (Localizer.Entities[entity.Name].LogicalRelations.ContainsLocalizer(relation.Name)||
                (SecondaryLocalizer != null && SecondaryLocalizer.Entities[entity.Name].LogicalRelations.ContainsLocalizer(relation.Name)))
            {
                var missing = Cultures.Except(Localizer.Entities[entity.Name].LogicalRelations[relation.Name].FriendlyName.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Entities[entity.Name].LogicalRelations[relation.Name].FriendlyName.Cultures).ToArray();
                }

                foreach (var culture in missing)
                {
                    // Reports through the same resource message as ordinary relations, with
                    // "FriendlyName" as the field name.
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_EntityRelationIsMissingFriendlyName, entity.Name, relation.Name, "FriendlyName", culture));
                }
            }
            else
            {
                Result.Add(String.Format("Entity {0}, logical relation {1} is missing localization.", entity.Name, relation.Name));
            }
        }

        /// <summary>
        /// Validation rules are checked for ErrorMessage text only.
        /// </summary>
        public void Validate(ModelEntityBase entity, ValidationRule validationRule)
        {
            if (Localizer.Entities[entity.Name].ValidationRules.ContainsLocalizer(validationRule.Name)||
                (SecondaryLocalizer != null && SecondaryLocalizer.Entities[entity.Name].ValidationRules.ContainsLocalizer(validationRule.Name)))
            {
                var missing = Cultures.Except(Localizer.Entities[entity.Name].ValidationRules[validationRule.Name].ErrorMessage.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Entities[entity.Name].ValidationRules[validationRule.Name].ErrorMessage.Cultures).ToArray();
                }
                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_EntityValidationRuleIsMissingErrorMessage, entity.Name, validationRule.Name, "ErrorMessage", culture));
                }
            }
            else
            {
                Result.Add(String.Format("Entity {0}, validation rule {1} is missing localization.", entity.Name, validationRule.Name));
            }
        }

        /// <summary>
        /// Entity-level permissions are checked for ErrorMessage text, using the entity's own
        /// Permissions collection.
        /// </summary>
        public void Validate(ModelEntityBase entity, Permission permission)
        {
            if (Localizer.Entities[entity.Name].Permissions.ContainsLocalizer(permission.Name)||
                (SecondaryLocalizer != null && SecondaryLocalizer.Entities[entity.Name].Permissions.ContainsLocalizer(permission.Name)))
            {
                var missing = Cultures.Except(Localizer.Entities[entity.Name].Permissions[permission.Name].ErrorMessage.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Entities[entity.Name].Permissions[permission.Name].ErrorMessage.Cultures).ToArray();
                }
                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_EntityPermissionIsMissingErrorMessage, entity.Name, permission.Name, "ErrorMessage", culture));
                }
            }
            else
            {
                Result.Add(String.Format("Entity {0}, permission {1} is missing localization.", entity.Name, permission.Name));
            }
        }

        /// <summary>
        /// Looks three levels deep: entity, then property, then permission. The message names all
        /// three, followed by the field and the culture.
        /// </summary>
        public void Validate(ModelEntityBase entity, ModelProperty property, Permission permission)
        {
            if (Localizer.Entities[entity.Name].Properties[property.Name].Permissions.ContainsLocalizer(permission.Name)||
                (SecondaryLocalizer != null && SecondaryLocalizer.Entities[entity.Name].Properties[property.Name].Permissions.ContainsLocalizer(permission.Name)))
            {
                var missing = Cultures.Except(Localizer.Entities[entity.Name].Properties[property.Name].Permissions[permission.Name].ErrorMessage.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Entities[entity.Name].Properties[property.Name].Permissions[permission.Name].ErrorMessage.Cultures).ToArray();
                }
                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_EntityPropertyPermissionIsMissingErrorMessage, entity.Name, property.Name, permission.Name, "ErrorMessage", culture));
                }
            }
            else
            {
                Result.Add(String.Format("Entity {0}, property {1}, permission {2} is missing localization.", entity.Name, property.Name, permission.Name));
            }
        }

        /// <summary>
        /// Runs only from the relation check, after both of the relation's own strings have been
        /// examined.
        /// </summary>
        public void Validate(ModelEntityBase entity, Relation relation, Permission permission)
        {
            if (Localizer.Entities[entity.Name].Relations[relation.Name].Permissions.ContainsLocalizer(permission.Name)||
                (SecondaryLocalizer != null && SecondaryLocalizer.Entities[entity.Name].Relations[relation.Name].Permissions.ContainsLocalizer(permission.Name)))
            {
                var missing = Cultures.Except(Localizer.Entities[entity.Name].Relations[relation.Name].Permissions[permission.Name].ErrorMessage.Cultures).ToArray();
                if (missing.Length != 0 && SecondaryLocalizer != null)
                {
                    missing = missing.Except(SecondaryLocalizer.Entities[entity.Name].Relations[relation.Name].Permissions[permission.Name].ErrorMessage.Cultures).ToArray();
                }
                foreach (var culture in missing)
                {
                    Result.Add(String.Format(Resource.ModelLocalizationValidator_EntityRelationPermissionIsMissingErrorMessage, entity.Name, relation.Name, permission.Name, "ErrorMessage", culture));
                }
            }
            else
            {
                Result.Add(String.Format("Entity {0}, relation {1}, permission {2} is missing localization.", entity.Name, relation.Name, permission.Name));
            }
        }
    }
}
