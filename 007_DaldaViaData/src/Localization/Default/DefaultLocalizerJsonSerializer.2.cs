/*
 * Converts a DefaultLocalizer's texts for one culture into a JSON tree and reads such a tree back
 * into a localizer. ToJson walks the generic keys, then the entities with their properties,
 * relations, logical relations and validation rules, then the entity views, actions, named set
 * definitions and permissions. Each group is sorted by name, and only texts that exist and are
 * non-empty for the culture are written, so branches with nothing to say are dropped. FromJson
 * follows the same shape: it looks up each named section, fetches the matching localizer by key
 * and stores every text it finds under the given culture. The private Write and Read helpers hold
 * the per-element rules that both directions share.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace DaldaVia.Data.Localization.Default
{
    public static class DefaultLocalizerJsonSerializer
    {
        /// <summary>
        /// Builds a JSON object holding only the given culture's texts. Example: an entity
        /// "Customer" with FriendlyName "Kunde" in "de", whose one property "Name" has no "de"
        /// text, produces {"Entities":{"Customer":{"FriendlyName":"Kunde"}}}. The property
        /// disappears, and so would the Entities key if no entity had any text. A localizer with no
        /// text for the culture yields an empty object.
        /// </summary>
        public static JObject ToJson(DefaultLocalizer localizer, string culture)
        {
            JObject output = new JObject();

            // Generic keys:

            if (!localizer.GenericKeys.IsEmpty())
            {
                JObject genericKeys = new JObject();
                // Sorting by key makes the order of keys in the output independent of the order in
                // which entries were added to the dictionary.
                foreach (var gk in localizer.GenericKeys.OrderBy(gk => gk.Key))
                {
                    WriteStringLocalizerConditionally(genericKeys, gk.Key, gk.Value, culture);
                }

                // The section is attached only when at least one key had a non-empty text for this
                // culture. Otherwise an empty GenericKeys object would appear.
                if (genericKeys.Count > 0)
                {
                    output.Add("GenericKeys", genericKeys);
                }
            }

            // Entities and their descendants:

            if (!localizer.Entities.IsEmpty())
            {
                JObject entities = new JObject();
                foreach (var entity in localizer.Entities.OrderBy(e => e.Name))
                {
                    JObject jEntity = new JObject();
                    // An entity's own FriendlyName goes first. Its child sections follow, and its
                    // permissions come last.
                    WriteModelElementProperties(jEntity, entity, culture);

                    if (!entity.Properties.IsEmpty())
                    {
                        JObject properties = new JObject();
                        foreach (var property in entity.Properties.OrderBy(p => p.Name))
                        {
                            JObject jProperty = new JObject();
                            WriteModelElementProperties(jProperty, property, culture);
                            WritePermissionProperties(jProperty, property, culture);
                            // A property that has neither a friendly name nor any permission text
                            // for this culture leaves no entry at all.
                            if (jProperty.Count > 0)
                            {
                                properties.Add(property.Name, jProperty);
                            }
                        }
                        if (properties.Count > 0)
                        {
                            jEntity.Add("Properties", properties);
                        }
                    }

                    if (entity.Relations.Count() > 0)
                    {
                        JObject relations = new JObject();
                        foreach (var relation in entity.Relations.OrderBy(r => r.Name))
                        {
                            JObject jRelation = new JObject();
                            WriteModelElementProperties(jRelation, relation, culture);
                            WritePermissionProperties(jRelation, relation, culture);
                            // Relations are the only children that also carry a
                            // BackReferenceFriendlyName text.
                            WriteStringLocalizerConditionally(jRelation, "BackReferenceFriendlyName", relation.BackReferenceFriendlyName, culture);
                            if (jRelation.Count > 0)
                            {
                                relations.Add(relation.Name, jRelation);
                            }
                        }
                        if (relations.Count > 0)
                        {
                            jEntity.Add("Relations", relations);
                        }
                    }

                    if (entity.LogicalRelations.Count() > 0)
                    {
                        JObject logicalRelations = new JObject();
                        foreach (var logicalRelation in entity.LogicalRelations.OrderBy(r => r.Name))
                        {
                            JObject jLogicalRelation = new JObject();
                            WriteModelElementProperties(jLogicalRelation, logicalRelation, culture);
                            WritePermissionProperties(jLogicalRelation, logicalRelation, culture);
                            if (jLogicalRelation.Count > 0)
                            {
                                logicalRelations.Add(logicalRelation.Name, jLogicalRelation);
                            }
                        }
                        if (logicalRelations.Count > 0)
                        {
                            jEntity.Add("LogicalRelations", logicalRelations);
                        }
                    }

                    if (entity.ValidationRules.Count() > 0)
                    {
                        JObject validationRules = new JObject();
                        foreach (var validationRule in entity.ValidationRules.OrderBy(r => r.Name))
                        {
                            JObject jValidationRule = new JObject();
                            WriteModelElementProperties(jValidationRule, validationRule, culture);
                            // Validation rules have a friendly name and an ErrorMessage but no
                            // permissions, so WritePermissionProperties is not called for them.
                            WriteStringLocalizerConditionally(jValidationRule, "ErrorMessage", validationRule.ErrorMessage, culture);
                            if (jValidationRule.Count > 0)
                            {
                                validationRules.Add(validationRule.Name, jValidationRule);
                            }
                        }
                        if (validationRules.Count > 0)
                        {
                            jEntity.Add("ValidationRules", validationRules);
                        }
                    }

                    // Because this runs after the child sections are added, "Permissions" is
                    // always the last key of an entity object when present.
                    WritePermissionProperties(jEntity, entity, culture);
                    // An entity is dropped only when it has no friendly name, no child with text
                    // and no permission text for this culture.
                    if (jEntity.Count > 0)
                    {
                        entities.Add(entity.Name, jEntity);
                    }
                }
                if (entities.Count > 0)
                {
                    output.Add("Entities", entities);
                }
            }

            // EntityViews:
            if (localizer.EntityViews.Count() > 0)
            {
                JObject entityViews = new JObject();
                foreach (var entityView in localizer.EntityViews.OrderBy(ev => ev.Name))
                {
                    JObject jEntityView = new JObject();
                    WriteModelElementProperties(jEntityView, entityView, culture);
                    WritePermissionProperties(jEntityView, entityView, culture);
                    if (jEntityView.Count > 0)
                    {
                        entityViews.Add(entityView.Name, jEntityView);
                    }
                }
                if (entityViews.Count > 0)
                {
                    output.Add("EntityViews", entityViews);
                }
            }

            // Actions:
            if (localizer.Actions.Count() > 0)
            {
                JObject actions = new JObject();
                foreach (var action in localizer.Actions.OrderBy(a => a.Name))
                {
                    JObject jAction = new JObject();
                    WriteModelElementProperties(jAction, action, culture);
                    WritePermissionProperties(jAction, action, culture);
                    if (jAction.Count > 0)
                    {
                        actions.Add(action.Name, jAction);
                    }
                }
                if (actions.Count > 0)
                {
                    output.Add("Actions", actions);
                }
            }

            // NamedSetDefinitions:
            if (localizer.NamedSetDefinitions.Count() > 0)
            {
                JObject namedSetDefinitions = new JObject();
                foreach (var namedSetDefinition in localizer.NamedSetDefinitions.OrderBy(ns => ns.Name))
                {
                    JObject jNamedSetDefinition = new JObject();
                    // Named set definitions carry only a friendly name.
                    WriteModelElementProperties(jNamedSetDefinition, namedSetDefinition, culture);
                    if (jNamedSetDefinition.Count > 0)
                    {
                        namedSetDefinitions.Add(namedSetDefinition.Name, jNamedSetDefinition);
                    }
                }
                if (namedSetDefinitions.Count > 0)
                {
                    output.Add("NamedSetDefinitions", namedSetDefinitions);
                }
            }

            // Permissions:
            if (localizer.Permissions.Count() > 0)
            {
                JObject permissions = new JObject();
                foreach (var permission in localizer.Permissions.OrderBy(p => p.Name))
                {
                    // WritePermission adds its entry to the permissions object itself, and skips
                    // it when the permission has no text.
                    WritePermission(permissions, permission, culture);
                }
                if (permissions.Count > 0)
                {
                    output.Add("Permissions", permissions);
                }
            }

            return output;
        }

        /// <summary>
        /// Fills localizer from a JSON object in the shape ToJson writes, storing every text under
        /// culture. Sections that are absent are skipped, while a section that is present but not a
        /// JSON object makes the explicit JObject cast throw InvalidCastException. Texts that the
        /// JSON does not mention are left untouched, because this method only assigns values it
        /// finds.
        /// </summary>
        public static void FromJson(DefaultLocalizer localizer, JObject root, string culture)
        {
            // GenericKeys:

            var genericKeys = (JObject)root["GenericKeys"];
            if (genericKeys != null)
            {
                foreach (var item in genericKeys)
                {
                    // The GenericKeys indexer creates a StringLocalizer when the key is unknown,
                    // so keys that appear only in the file are added rather than ignored.
                    localizer.GenericKeys[item.Key][culture] = (string)item.Value;
                }
            }

            // Entities and their descendants:

            var entities = (JObject)root["Entities"];
            if (entities != null)
            {
                foreach (var entity in entities)
                {
                    // The entity localizer is fetched once here and reused for all of its child
                    // sections below.
                    var current = localizer.Entities[entity.Key];
                    ReadModelElementProperties(current, (JObject)entity.Value, culture);

                    var properties = (JObject)entity.Value["Properties"];
                    if (properties != null)
                    {
                        foreach (var property in properties)
                        {
                            // Each property entry is read twice, once for its FriendlyName and
                            // once for its nested Permissions, which mirrors the two writes in
                            // ToJson.
                            ReadModelElementProperties(current.Properties[property.Key], (JObject)property.Value, culture);
                            ReadPermissionProperties(current.Properties[property.Key], (JObject)property.Value, culture);
                        }
                    }

                    var relations = (JObject)entity.Value["Relations"];
                    if (relations != null)
                    {
                        foreach (var relation in relations)
                        {
                            ReadModelElementProperties(current.Relations[relation.Key], (JObject)relation.Value, culture);
                            ReadPermissionProperties(current.Relations[relation.Key], (JObject)relation.Value, culture);
                            // The string conversion gives null when the key is missing, so an
                            // absent BackReferenceFriendlyName leaves the existing value as it is.
                            string jBackReferenceFriendlyName = (string)relation.Value["BackReferenceFriendlyName"];
                            if (jBackReferenceFriendlyName != null)
                            {
                                current.Relations[relation.Key].BackReferenceFriendlyName[culture] = jBackReferenceFriendlyName;
                            }
                        }
                    }

                    var logicalRelations = (JObject)entity.Value["LogicalRelations"];
                    if (logicalRelations != null)
                    {
                        foreach (var logicalRelation in logicalRelations)
                        {
                            ReadModelElementProperties(current.LogicalRelations[logicalRelation.Key], (JObject)logicalRelation.Value, culture);
                            ReadPermissionProperties(current.LogicalRelations[logicalRelation.Key], (JObject)logicalRelation.Value, culture);
                        }
                    }

                    var validationRules = (JObject)entity.Value["ValidationRules"];
                    if (validationRules != null)
                    {
                        foreach (var validationRule in validationRules)
                        {
                            ReadModelElementProperties(current.ValidationRules[validationRule.Key], (JObject)validationRule.Value, culture);
                            string jErrorMessage = (string)validationRule.Value["ErrorMessage"];
                            if (jErrorMessage != null)
                            {
                                current.ValidationRules[validationRule.Key].ErrorMessage[culture] = jErrorMessage;
                            }
                        }
                    }

                    // The entity's own Permissions key is read after its children. The order has
                    // no effect, since each read touches a different key.
                    ReadPermissionProperties(current, (JObject)entity.Value, culture);
                }
            }

            // EntityViews:

            var entityViews = (JObject)root["EntityViews"];
            if (entityViews != null)
            {
                foreach (var entityView in entityViews)
                {
                    var current = localizer.EntityViews[entityView.Key];
                    ReadModelElementProperties(current, (JObject)entityView.Value, culture);
                    ReadPermissionProperties(current, (JObject)entityView.Value, culture);
                }
            }

            // Actions:

            var actions = (JObject)root["Actions"];
            if (actions != null)
            {
                foreach (var action in actions)
                {
                    var current = localizer.Actions[action.Key];
                    ReadModelElementProperties(current, (JObject)action.Value, culture);
                    ReadPermissionProperties(current, (JObject)action.Value, culture);
                }
            }

            // NamedSetDefinitions:

            var namedSetDefinitions = (JObject)root["NamedSetDefinitions"];
            if (namedSetDefinitions != null)
            {
                foreach (var namedSetDefinition in namedSetDefinitions)
                {
                    ReadModelElementProperties(localizer.NamedSetDefinitions[namedSetDefinition.Key], (JObject)namedSetDefinition.Value, culture);
                }
            }

            // Permissions:

            var permissions = (JObject)root["Permissions"];
            if (permissions != null)
            {
                foreach (var permission in permissions)
                {
                    // This call resolves to the PermissionLocalizer overload. It reads
                    // FriendlyName and ErrorMessage directly from the entry, which matches the
                    // flat shape WritePermission produces for top-level permissions.
                    ReadPermissionProperties(localizer.Permissions[permission.Key], (JObject)permission.Value, culture);
                }
            }
        }

        /// <summary>
        /// Writes one top-level permission as {"FriendlyName":...,"ErrorMessage":...} under its
        /// name, and writes nothing when both texts are missing for the culture.
        /// </summary>
        private static void WritePermission(JObject permissions, PermissionLocalizer p, string culture)
        {
            JObject jPermission = new JObject();
            WriteModelElementProperties(jPermission, p, culture);
            WriteStringLocalizerConditionally(jPermission, "ErrorMessage", p.ErrorMessage, culture);
            if (jPermission.Count > 0)
            {
                permissions.Add(p.Name, jPermission);
            }
        }

        private static void WriteModelElementProperties(JObject target, ModelElementLocalizer localizer, string culture)
        {
            WriteStringLocalizerConditionally(target, "FriendlyName", localizer.FriendlyName, culture);
        }

        /// <summary>
        /// A key is added only when the localizer has an entry for this culture whose text is
        /// neither null nor empty. An empty string is therefore not written out, and it does not
        /// survive a round trip through ToJson and FromJson.
        /// </summary>
        private static void WriteStringLocalizerConditionally(JObject target, string propertyName, StringLocalizer localizer, string culture)
        {
            LocalizedString l = null;
            if (localizer.TryGetLocalization(culture, out l)
                && !string.IsNullOrEmpty(l.Text))
            {
                target.Add(propertyName, l.Text);
            }
        }

        /// <summary>
        /// Writes an element's permissions as a nested object, for example
        /// "Permissions":{"Edit":{"FriendlyName":"...","ErrorMessage":"..."}}. Permissions are
        /// sorted by name, and those without any text for the culture are left out.
        /// </summary>
        private static void WritePermissionProperties(JObject target, PermissionedElementLocalizer localizer, string culture)
        {
            if (localizer.Permissions.Count() > 0)
            {
                JObject permissions = new JObject();
                foreach (var permission in localizer.Permissions.OrderBy(p => p.Name))
                {
                    JObject jPermission = new JObject();
                    WriteModelElementProperties(jPermission, permission, culture);
                    WriteStringLocalizerConditionally(jPermission, "ErrorMessage", permission.ErrorMessage, culture);
                    if (jPermission.Count > 0)
                    {
                        permissions.Add(permission.Name, jPermission);
                    }
                }
                if (permissions.Count > 0)
                {
                    target.Add("Permissions", permissions);
                }
            }
        }

        private static void ReadModelElementProperties(ModelElementLocalizer target, JObject source, string culture)
        {
            string friendlyName = (string)source["FriendlyName"];
            if (friendlyName != null)
            {
                target.FriendlyName[culture] = friendlyName;
            }
        }

        private static void ReadPermissionProperties(PermissionedElementLocalizer target, JObject source, string culture)
        {
            var permissions = (JObject)source["Permissions"];
            if (permissions != null)
            {
                foreach (var permission in permissions)
                {
                    // Entries that are not JSON objects are skipped silently here, whereas the
                    // other sections use a direct cast that would throw.
                    var jPermission = permission.Value as JObject;
                    if (jPermission != null)
                    {
                        ReadModelElementProperties(target.Permissions[permission.Key], jPermission, culture);
                        string errorMessage = (string)jPermission["ErrorMessage"];
                        if (errorMessage != null)
                        {
                            target.Permissions[permission.Key].ErrorMessage[culture] = errorMessage;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads one top-level permission entry whose FriendlyName and ErrorMessage sit directly in
        /// source rather than under a nested Permissions key.
        /// </summary>
        private static void ReadPermissionProperties(PermissionLocalizer target, JObject source, string culture)
        {
            ReadModelElementProperties(target, source, culture);
            string errorMessage = (string)source["ErrorMessage"];
            if (errorMessage != null)
            {
                target.ErrorMessage[culture] = errorMessage;
            }
        }
    }
}
