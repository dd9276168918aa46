/*
 * Copies the invariant friendly names and messages stored on a data model into a DefaultLocalizer,
 * filed under one culture key. The model-level method walks non-system entities, entity views,
 * actions and named set definitions. Each element overload writes its own texts and then descends
 * to its children: properties, relations, permissions and validation rules. Child localizers are
 * fetched through the collection indexers, which create a missing entry on first access. As a
 * result, the target localizer gains an entry for every element that is walked, whether or not one
 * was there before.
 */
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.Localization.Default
{
    public class InvariantFriendlyNameToLocalizationUpgrade
    {
        /// <summary>
        /// Builds a fresh DefaultLocalizer and fills it for targetCulture. The result holds only
        /// the texts taken from the model.
        /// </summary>
        public static DefaultLocalizer RetrieveLocalizationFromModel(DaldaVia.Data.DataModel.Model model, string targetCulture)
        {
            var localizer = new DefaultLocalizer();
            RetrieveLocalization(model, localizer, targetCulture);
            return localizer;
        }

        /// <summary>
        /// Fills an existing localizer in place. Only the targetCulture slot of each visited
        /// StringLocalizer is assigned, so entries for other cultures stay as they were.
        /// </summary>
        public static void RetrieveLocalization(DaldaVia.Data.DataModel.Model model, DefaultLocalizer targetLocalizer, string targetCulture)
        {
            // Entities whose Ownership is System are skipped. Their names, and those of their
            // children, get no entry from this walk.
            foreach (ModelEntityBase modelEntity in model.Entities.Where(e => e.Ownership != Ownership.System))
            {
                // The Entities indexer creates an EntityLocalizer named after the entity if none
                // exists, so this lookup never misses.
                RetrieveLocalization(modelEntity, targetLocalizer.Entities[modelEntity.Name], targetCulture);
            }

            foreach (var entityView in model.EntityViews)
            {
                RetrieveLocalization(entityView, targetLocalizer.EntityViews[entityView.Name], targetCulture);
            }

            foreach (var modelAction in model.Actions)
            {
                RetrieveLocalization(modelAction, targetLocalizer.Actions[modelAction.Name], targetCulture);
            }

            foreach(var namedSetDefinition in model.NamedSetDefinitions)
            {
                RetrieveLocalization(namedSetDefinition, targetLocalizer.NamedSetDefinitions[namedSetDefinition.Name], targetCulture);
            }
        }

        public static void RetrieveLocalization(ModelEntityBase modelEntity, EntityLocalizer targetLocalizer, string targetCulture)
        {
            // The entity's own name is written first; the loops below then handle its properties,
            // relations, permissions and validation rules.
            targetLocalizer.FriendlyName[targetCulture] = modelEntity.InvariantFriendlyName;
            foreach (var modelProperty in modelEntity.Properties)
            {
                RetrieveLocalization(modelProperty, targetLocalizer.Properties[modelProperty.Name], targetCulture);
            }
            foreach (var relation in modelEntity.Relations)
            {
                RetrieveLocalization(relation, targetLocalizer.Relations[relation.Name], targetCulture);
            }
            foreach (var permission in modelEntity.Permissions)
            {
                RetrieveLocalization(permission, targetLocalizer.Permissions[permission.Name], targetCulture);
            }
            foreach (var validationRule in modelEntity.ValidationRules)
            {
                RetrieveLocalization(validationRule, targetLocalizer.ValidationRules[validationRule.Name], targetCulture);
            }
        }

        /// <summary>
        /// Properties carry a friendly name and their own permissions, but nothing else.
        /// </summary>
        public static void RetrieveLocalization(ModelProperty property, PropertyLocalizer targetLocalizer, string targetCulture)
        {
            targetLocalizer.FriendlyName[targetCulture] = property.InvariantFriendlyName;
            foreach (var permission in property.Permissions)
            {
                RetrieveLocalization(permission, targetLocalizer.Permissions[permission.Name], targetCulture);
            }
        }

        public static void RetrieveLocalization(Relation relation, RelationLocalizer targetLocalizer, string targetCulture)
        {
            targetLocalizer.FriendlyName[targetCulture] = relation.InvariantFriendlyName;
            // Relations carry two texts: the name seen from this side and the back-reference name
            // seen from the related side.
            targetLocalizer.BackReferenceFriendlyName[targetCulture] = relation.BackReferenceInvariantFriendlyName;
            foreach (var permission in relation.Permissions)
            {
                RetrieveLocalization(permission, targetLocalizer.Permissions[permission.Name], targetCulture);
            }
        }

        /// <summary>
        /// Shared by every permission owner (entity, property, relation, view, action). Each call
        /// writes into the permission localizer of the owner the caller passed in.
        /// </summary>
        public static void RetrieveLocalization(Permission permission, PermissionLocalizer targetLocalizer, string targetCulture)
        {
            targetLocalizer.FriendlyName[targetCulture] = permission.InvariantFriendlyName;
            // The permission's Message is stored as the localized ErrorMessage, next to its
            // friendly name.
            targetLocalizer.ErrorMessage[targetCulture] = permission.Message;
        }

        public static void RetrieveLocalization(ValidationRule validationRule, ValidationRuleLocalizer targetLocalizer, string targetCulture)
        {
            targetLocalizer.FriendlyName[targetCulture] = validationRule.InvariantFriendlyName;
            // Works like permissions: Message becomes ErrorMessage for this culture.
            targetLocalizer.ErrorMessage[targetCulture] = validationRule.Message;
        }

        public static void RetrieveLocalization(EntityView entityView, EntityViewLocalizer targetLocalizer, string targetCulture)
        {
            targetLocalizer.FriendlyName[targetCulture] = entityView.InvariantFriendlyName;
            foreach (var permission in entityView.Permissions)
            {
                RetrieveLocalization(permission, targetLocalizer.Permissions[permission.Name], targetCulture);
            }
        }

        public static void RetrieveLocalization(ModelAction action, ActionLocalizer targetLocalizer, string targetCulture)
        {
            targetLocalizer.FriendlyName[targetCulture] = action.InvariantFriendlyName;
            foreach (var permission in action.Permissions)
            {
                RetrieveLocalization(permission, targetLocalizer.Permissions[permission.Name], targetCulture);
            }
        }

        /// <summary>
        /// Named set definitions carry only a friendly name; no child elements are walked.
        /// </summary>
        public static void RetrieveLocalization(NamedSetDefinition namedSetDefinition, NamedSetDefinitionLocalizer targetLocalizer, string targetCulture)
        {
            targetLocalizer.FriendlyName[targetCulture] = namedSetDefinition.InvariantFriendlyName;
        }
    }
}
