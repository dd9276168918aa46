/*
 * Strips from a delta localizer every string whose text equals the base localizer's text for the
 * same culture, so the delta keeps only changed or new translations. The top-level Prune walks the
 * delta's entities, entity views, actions, named set definitions and generic keys. For each, it
 * finds the same-named base element, and the overloads recurse down to Prune(StringLocalizer,
 * StringLocalizer), the only method that removes anything. The delta is changed in place, and the
 * base is only read.
 */
using System.Linq;

namespace DaldaVia.Data.Localization.Default {
    public static class PruneIdenticalLocalizations {

        /// <summary>
        /// The walk is driven by the delta, so base elements with no delta counterpart are never
        /// visited. The overload is chosen at compile time from each collection's element type.
        /// </summary>
        public static void Prune(DefaultLocalizer baseLocalizer, DefaultLocalizer delta) {
            foreach(var entity in delta.Entities){
                Prune(baseLocalizer.Entities[entity.Name], entity);
            }

            foreach (var entityView in delta.EntityViews) {
                Prune(baseLocalizer.EntityViews[entityView.Name], entityView);
            }

            foreach (var action in delta.Actions) {
                Prune(baseLocalizer.Actions[action.Name], action);
            }

            foreach (var namedSetDefinition in delta.NamedSetDefinitions) {
                Prune(baseLocalizer.NamedSetDefinitions[namedSetDefinition.Name], namedSetDefinition);
            }

            // Generic keys are enumerated as key/value pairs. The base entry is looked up by key
            // and compared with the delta's value.
            foreach (var genericKey in delta.GenericKeys) {
                Prune(baseLocalizer.GenericKeys[genericKey.Key], genericKey.Value);
            }
        }

        /// <summary>
        /// The entity's FriendlyName is pruned first, then every child collection in turn.
        /// </summary>
        public static void Prune(EntityLocalizer baseLocalizer, EntityLocalizer delta) {
            Prune(baseLocalizer.FriendlyName, delta.FriendlyName);

            foreach(var property in delta.Properties){
                Prune(baseLocalizer.Properties[property.Name], property);
            }

            foreach(var relation in delta.Relations){
                Prune(baseLocalizer.Relations[relation.Name], relation);
            }

            foreach(var logicalRelation in delta.LogicalRelations){
                Prune(baseLocalizer.LogicalRelations[logicalRelation.Name], logicalRelation);
            }

            foreach(var validationRule in delta.ValidationRules){
                Prune(baseLocalizer.ValidationRules[validationRule.Name], validationRule);
            }

            foreach(var permission in delta.Permissions){
                Prune(baseLocalizer.Permissions[permission.Name], permission);
            }
        }

        public static void Prune(PropertyLocalizer baseLocalizer, PropertyLocalizer delta) {
            Prune(baseLocalizer.FriendlyName, delta.FriendlyName);

            foreach(var permission in delta.Permissions){
                Prune(baseLocalizer.Permissions[permission.Name], permission);
            }
        }

        /// <summary>
        /// Both relation strings are pruned independently, then the relation's permissions.
        /// </summary>
        public static void Prune(RelationLocalizer baseLocalizer, RelationLocalizer delta) {
            Prune(baseLocalizer.FriendlyName, delta.FriendlyName);
            Prune(baseLocalizer.BackReferenceFriendlyName, delta.BackReferenceFriendlyName);

            foreach(var permission in delta.Permissions) {
                Prune(baseLocalizer.Permissions[permission.Name], permission);
            }
        }

        public static void Prune(LogicalRelationLocalizer baseLocalizer, LogicalRelationLocalizer delta) {
            Prune(baseLocalizer.FriendlyName, delta.FriendlyName);

            foreach(var permission in delta.Permissions){
                Prune(baseLocalizer.Permissions[permission.Name], permission);
            }
        }

        /// <summary>
        /// A permission has two strings, FriendlyName and ErrorMessage, and both are pruned.
        /// </summary>
        public static void Prune(PermissionLocalizer baseLocalizer, PermissionLocalizer delta) {
            Prune(baseLocalizer.FriendlyName, delta.FriendlyName);
            Prune(baseLocalizer.ErrorMessage, delta.ErrorMessage);
        }

        /// <summary>
        /// Validation rules carry the same two strings as permissions and are pruned the same way.
        /// </summary>
        public static void Prune(ValidationRuleLocalizer baseLocalizer, ValidationRuleLocalizer delta) {
            Prune(baseLocalizer.FriendlyName, delta.FriendlyName);
            Prune(baseLocalizer.ErrorMessage, delta.ErrorMessage);
        }

        public static void Prune(EntityViewLocalizer baseLocalizer, EntityViewLocalizer delta) {
            Prune(baseLocalizer.FriendlyName, delta.FriendlyName);

            foreach(var permission in delta.Permissions){
                Prune(baseLocalizer.Permissions[permission.Name], permission);
            }
        }

        public static void Prune(ActionLocalizer baseLocalizer, ActionLocalizer delta) {
            Prune(baseLocalizer.FriendlyName, delta.FriendlyName);

            foreach(var permission in delta.Permissions){
                Prune(baseLocalizer.Permissions[permission.Name], permission);
            }
        }

        public static void Prune(NamedSetDefinitionLocalizer baseLocalizer, NamedSetDefinitionLocalizer delta) {
            Prune(baseLocalizer.FriendlyName, delta.FriendlyName);
        }

        /// <summary>
        /// Example: base has en "Customer"; delta has en "Customer" and fi "Asiakas". Pruning
        /// removes en and keeps fi. A delta culture that the base lacks is always kept.
        /// </summary>
        public static void Prune(StringLocalizer baseLocalizer, StringLocalizer delta) {
            // ToArray snapshots the culture list, so RemoveCulture inside the loop does not change
            // the sequence being enumerated.
            foreach(var culture in delta.Cultures.ToArray()){
                LocalizedString localizedString = null;
                // String == compares ordinally, so "customer" against "Customer" counts as
                // different and the delta entry stays.
                if (baseLocalizer.TryGetLocalization(culture, out localizedString) && localizedString.Text == delta[culture]) {
                    delta.RemoveCulture(culture);
                }
            }
        }
    }
}
