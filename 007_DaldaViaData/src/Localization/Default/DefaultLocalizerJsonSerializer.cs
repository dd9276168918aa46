/*
 * Converts the texts of one culture held by a DefaultLocalizer into a JSON tree and back. ToJson
 * walks generic keys, entities with their properties, relations, logical relations and validation
 * rules, then entity views, actions, named set definitions and top-level permissions, in name
 * order. It emits only objects that carry at least one non-empty text for the culture. FromJson
 * walks the same section names and copies every text it finds into the localizer under that
 * culture. The Write and Read helpers share one object shape (FriendlyName, ErrorMessage,
 * BackReferenceFriendlyName and a nested Permissions object), so both directions must change
 * together.
 */
using Newtonsoft.Json.Linq;
using System.Linq;

namespace DaldaVia.Data.Localization.Default
{
    /// <summary>
    /// Provides helper functions to serialize/deserialize a <see cref="DefaultLocalizer>"/> class to/from JSON.
    /// </summary>
    public static class DefaultLocalizerJsonSerializer
    {
        /// <summary>
        /// Converts the specified <paramref name="localizer"/> to a JSON snippet for a given <paramref name="culture"/>.
        /// </summary>
        /// <param name="localizer">The <see cref="Localizer"/> to convert to JSON.</param>
        /// <param name="culture">The culture to use.</param>
        /// <returns>A <see cref="JObject"/> representing the localizer.</returns>
        public static JObject ToJson(DefaultLocalizer localizer, string culture)
        {
            // Sections are added to root only when they end up non-empty, so a culture without any
            // text yields an empty object.
            JObject root = new JObject();

            // The Any check skips building a section for an empty collection; the Count check
            // below also drops a section whose entries had no text for this culture.
            if (localizer.GenericKeys.Any())
            {
                JObject genericKeys = new JObject();

                // Keys are sorted so the same content always produces the same property order.
                // Each key becomes a plain string property, e.g. key Save with text Speichern for
                // culture de gives "Save": "Speichern".
                foreach (var gk in localizer.GenericKeys.OrderBy(gk => gk.Key))
                {
                    WriteStringLocalizerConditionally(genericKeys, gk.Key, gk.Value, culture);
                }
                
                if (genericKeys.Count > 0)
                    root.Add("GenericKeys", genericKeys);
            }

            if (localizer.Entities.Any())
            {
                JObject entities = new JObject();

                // Each entity becomes one object keyed by its name; JObject.Add throws on a
                // property name that is already present, so names must be unique within each
                // collection written here.
                foreach (var e in localizer.Entities.OrderBy(e => e.Name))
                {
                    // Inside an entity the order is FriendlyName, Properties, Relations,
                    // LogicalRelations, ValidationRules, then Permissions; FromJson looks values
                    // up by name, so this order only affects how the output reads.
                    JObject entity = new JObject();
                    WriteModelElementProperties(entity, e, culture);

                    if (e.Properties.Any())
                    {
                        JObject properties = new JObject();
                        foreach (var p in e.Properties.OrderBy(p => p.Name))
                        {
                            JObject property = new JObject();
                            // Properties carry a friendly name plus their own nested Permissions
                            // object, the shape that FromJson reads back for them.
                            WriteModelElementProperties(property, p, culture);
                            WritePermissionProperties(property, p, culture);

                            // A property without any text for this culture is left out entirely
                            // rather than written as an empty object.
                            if (property.Count > 0)
                                properties.Add(p.Name, property);
                        }

                        if (properties.Count > 0)
                            entity.Add("Properties", properties);
                    }

                    if (e.Relations.Any())
                    {
                        JObject relations = new JObject();
                        foreach (var r in e.Relations.OrderBy(r => r.Name))
                        {
                            JObject relation = new JObject();
                            WriteModelElementProperties(relation, r, culture);
                            WritePermissionProperties(relation, r, culture);

                            // Of all the element kinds, only relations also carry
                            // BackReferenceFriendlyName.
                            WriteStringLocalizerConditionally(relation, "BackReferenceFriendlyName", r.BackReferenceFriendlyName, culture);

                            if (relation.Count > 0)
                                relations.Add(r.Name, relation);
                        }

                        if (relations.Count > 0)
                            entity.Add("Relations", relations);
                    }

                    if (e.LogicalRelations.Any())
                    {
                        JObject logicalRelations = new JObject();
                        foreach (var r in e.LogicalRelations.OrderBy(r => r.Name))
                        {
                            JObject logicalRelation = new JObject();
                            WriteModelElementProperties(logicalRelation, r, culture);
                            WritePermissionProperties(logicalRelation, r, culture);

                            if (logicalRelation.Count > 0)
                                logicalRelations.Add(r.Name, logicalRelation);
                        }

                        if (logicalRelations.Count > 0)
                            entity.Add("LogicalRelations", logicalRelations);
                    }

                    // NOTE: No need to write per-culture validation rules for validation rules that are predefined on C#-level.

                    if (e.ValidationRules.Any())
                    {
                        JObject validationRules = new JObject();
                        // Validation rules carry an ErrorMessage but no Permissions object, unlike
                        // properties and relations.
                        foreach (var v in e.ValidationRules.OrderBy(v => v.Name))
                        {
                            JObject validationRule = new JObject();
                            WriteModelElementProperties(validationRule, v, culture);
                            WriteStringLocalizerConditionally(validationRule, "ErrorMessage", v.ErrorMessage, culture);

                            if (validationRule.Count > 0)
                                validationRules.Add(v.Name, validationRule);
                        }

                        if (validationRules.Count > 0)
                            entity.Add("ValidationRules", validationRules);
                    }

                    // The entity's own permissions are written after its child sections, under the
                    // key Permissions.
                    WritePermissionProperties(entity, e, culture);

                    // An entity is dropped when neither it nor any child produced text, e.g. an
                    // entity that only has a German name is absent from an English export.
                    if (entity.Count > 0)
                        entities.Add(e.Name, entity);
                }

                if (entities.Count > 0)
                    root.Add("Entities", entities);
            }

            if (localizer.EntityViews.Any())
            {
                JObject entityViews = new JObject();

                // Entity views and actions share one shape: FriendlyName plus a nested Permissions
                // object.
                foreach (var ev in localizer.EntityViews.OrderBy(ev => ev.Name))
                {
                    JObject entityView = new JObject();
                    WriteModelElementProperties(entityView, ev, culture);
                    WritePermissionProperties(entityView, ev, culture);

                    if (entityView.Count > 0)
                        entityViews.Add(ev.Name, entityView);
                }

                if (entityViews.Count > 0)
                    root.Add("EntityViews", entityViews);
            }

            if (localizer.Actions.Any())
            {
                JObject actions = new JObject();

                foreach (var a in localizer.Actions.OrderBy(a => a.Name))
                {
                    JObject action = new JObject();
                    WriteModelElementProperties(action, a, culture);
                    WritePermissionProperties(action, a, culture);

                    if (action.Count > 0)
                        actions.Add(a.Name, action);
                }

                if (actions.Count > 0)
                    root.Add("Actions", actions);
            }

            if (localizer.NamedSetDefinitions.Any())
            {
                JObject definitions = new JObject();

                // Named set definitions carry only a FriendlyName.
                foreach (var ns in localizer.NamedSetDefinitions.OrderBy(ns => ns.Name))
                {
                    JObject definition = new JObject();
                    WriteModelElementProperties(definition, ns, culture);

                    if (definition.Count > 0)
                        definitions.Add(ns.Name, definition);
                }

                if (definitions.Count > 0)
                    root.Add("NamedSetDefinitions", definitions);
            }

            if (localizer.Permissions.Any())
            {
                JObject permissions = new JObject();

                // Top-level permissions are written flat, with FriendlyName and ErrorMessage
                // directly on each entry rather than inside a further Permissions object.
                foreach (var p in localizer.Permissions.OrderBy(p => p.Name))
                {
                    WritePermission(permissions, p, culture);
                }

                if (permissions.Count > 0)
                    root.Add("Permissions", permissions);
            }
            

            return root;
        }


        /// <summary>
        /// Updates specified <paramref name="localizer"/> from a JSON snippet for a given <paramref name="culture"/>.
        /// </summary>
        /// <param name="localizer">The <see cref="DefaultLocalizer"/> to update from JSON.</param>
        /// <param name="root">The <see cref="JObject"/> to update from.</param>
        /// <param name="culture">The culture to use.</param>
        public static void FromJson(DefaultLocalizer localizer, JObject root, string culture)
        {
            // A missing section gives null and is skipped, so FromJson only adds or overwrites
            // texts and never clears a text that the JSON omits. The cast throws if a section is
            // present but not a JSON object.
            JObject genericKeys = (JObject)root["GenericKeys"];
            if (genericKeys != null)
            {
                foreach (var gk in genericKeys)
                {
                    // The GenericKeys indexer creates a StringLocalizer for an unknown key, so
                    // keys that exist only in the JSON are added to the collection.
                    localizer.GenericKeys[gk.Key][culture] = (string) gk.Value;
                }
            }

            JObject entities = (JObject)root["Entities"];
            if (entities != null)
            {
                foreach (var e in entities)
                {
                    // The entity is looked up once by its JSON name and reused for all of its
                    // child sections.
                    var entity = localizer.Entities[e.Key];
                    ReadModelElementProperties(entity, (JObject)e.Value, culture);

                    // Each child section is optional; only the ones present in the JSON are read.
                    JObject properties = (JObject)e.Value["Properties"];
                    if (properties != null)
                    {
                        foreach (var p in properties)
                        {
                            // Properties read both FriendlyName and their nested Permissions,
                            // mirroring what ToJson wrote for them.
                            ReadModelElementProperties(entity.Properties[p.Key], (JObject)p.Value, culture);
                            ReadPermissionProperties(entity.Properties[p.Key], (JObject)p.Value, culture);
                        }
                    }

                    JObject relations = (JObject)e.Value[("Relations")];
                    if (relations != null)
                    {
                        foreach (var r in relations)
                        {
                            ReadModelElementProperties(entity.Relations[r.Key], (JObject)r.Value, culture);
                            ReadPermissionProperties(entity.Relations[r.Key], (JObject)r.Value, culture);

                            // BackReferenceFriendlyName is assigned only when present, so an
                            // existing text for this culture is kept when the JSON omits it.
                            string readText = (string) r.Value["BackReferenceFriendlyName"];
                            if (readText != null)
                            {
                                entity.Relations[r.Key].BackReferenceFriendlyName[culture] =  readText;
                            }
                        }
                    }

                    JObject logicalRelations = (JObject)e.Value[("LogicalRelations")];
                    if (logicalRelations != null)
                    {
                        foreach (var lr in logicalRelations)
                        {
                            ReadModelElementProperties(entity.LogicalRelations[lr.Key], (JObject)lr.Value, culture);
                            ReadPermissionProperties(entity.LogicalRelations[lr.Key], (JObject)lr.Value, culture);
                        }
                    }

                    JObject validationRules = (JObject)e.Value[("ValidationRules")];
                    if (validationRules != null)
                    {
                        foreach (var v in validationRules)
                        {
                            ReadModelElementProperties(entity.ValidationRules[v.Key], (JObject)v.Value, culture);
                            // ErrorMessage follows the same rule: it is applied only when present.
                            string readText = (string)v.Value[("ErrorMessage")];
                            if (readText != null)
                            {
                                entity.ValidationRules[v.Key].ErrorMessage[culture] = readText;
                            }
                        }
                    }

                    // Because entity is a PermissionedElementLocalizer, this calls the overload
                    // that reads the entity's nested Permissions object.
                    ReadPermissionProperties(entity, (JObject)e.Value, culture);
                }
            }

            JObject entityViews = (JObject)root["EntityViews"];
            if (entityViews != null)
            {
                foreach (var ev in entityViews)
                {
                    var entityView = localizer.EntityViews[ev.Key];
                    ReadModelElementProperties(entityView, (JObject)ev.Value, culture);
                    ReadPermissionProperties(entityView, (JObject)ev.Value, culture);
                }
            }

            JObject actions = (JObject)root["Actions"];
            if (actions != null)
            {
                foreach (var a in actions)
                {
                    var action = localizer.Actions[a.Key];
                    ReadModelElementProperties(action, (JObject)a.Value, culture);
                    ReadPermissionProperties(action, (JObject)a.Value, culture);
                }
            }

            JObject namedSetDefinitions = (JObject)root["NamedSetDefinitions"];
            if (namedSetDefinitions != null)
            {
                foreach (var ns in namedSetDefinitions)
                {
                    // Named set definitions read only FriendlyName, matching what ToJson writes
                    // for them.
                    var definition = localizer.NamedSetDefinitions[ns.Key];
                    ReadModelElementProperties(definition, (JObject)ns.Value, culture);
                }
            }

            JObject permissions = (JObject)root["Permissions"];
            if (permissions != null)
            {
                foreach (var p in permissions)
                {
                    // Each top-level entry is read with the PermissionLocalizer overload, which
                    // takes FriendlyName and ErrorMessage straight from the entry, matching the
                    // flat shape WritePermission produces.
                    ReadPermissionProperties(localizer.Permissions[p.Key], (JObject)p.Value, culture);
                }
            }
        }

        /// <summary>
        /// Writes the properties of the specifed <paramref name="p"/> to the target.
        /// </summary>
        /// <param name="permissions">The <see cref="JObject"/> used as target to write to.</param>
        /// <param name="p">The localizer to use as source.</param>
        /// <param name="culture">The culture to use.</param>
        private static void WritePermission(JObject permissions, PermissionLocalizer p, string culture)
        {
            // Uses the same per-permission shape as WritePermissionProperties, but adds the entry
            // straight into the permissions object the caller passes in.
            JObject permission = new JObject();
            WriteModelElementProperties(permission, p, culture);
            WriteStringLocalizerConditionally(permission, "ErrorMessage", p.ErrorMessage, culture);

            // Skipped when the permission has no text for the culture, so the caller's Count check
            // can drop the whole section.
            if (permission.Count > 0)
                permissions.Add(p.Name, permission);
        }


        /// <summary>
        /// Writes the properties of the specifed <paramref name="localizer"/> to the target.
        /// </summary>
        /// <param name="target">The <see cref="JObject"/> used as target to write to.</param>
        /// <param name="localizer">The localizer to use as source.</param>
        /// <param name="culture">The culture to use.</param>
        private static void WriteModelElementProperties(JObject target, ModelElementLocalizer localizer, string culture)
        {
            // Every model element carries FriendlyName, so this is the shared first step for all
            // element kinds.
            WriteStringLocalizerConditionally(target, "FriendlyName", localizer.FriendlyName, culture);
        }


        /// <summary>
        /// Writes the localized text of the specified localizer to the target using the specified property name. Only if the localizer contains a localization.
        /// </summary>
        /// <param name="target">The <see cref="JObject"/> used as target to write to.</param>
        /// <param name="propertyName">The <see cref="string"/> containig the property name to use.</param>
        /// <param name="localizer">The <see cref="string"/> localizer to use as source.</param>
        /// <param name="culture">The culture to use.</param>
        private static void WriteStringLocalizerConditionally(JObject target, string propertyName, StringLocalizer localizer, string culture)
        {
            LocalizedString localization = null;
            // A text is written only if the localizer has an entry for the culture and that
            // entry's text is non-empty. An entry with an empty text is treated like a missing
            // one, so it is not carried through an export and import.
            if (localizer.TryGetLocalization(culture, out localization) && !string.IsNullOrEmpty(localization.Text))
                target.Add(propertyName, localization.Text);
        }

        /// <summary>
        /// Writes the permissions of the specifed <paramref name="localizer"/> to the target.
        /// </summary>
        /// <param name="target">The <see cref="JObject"/> used as target to write to.</param>
        /// <param name="localizer">The localizer to use as source.</param>
        /// <param name="culture">The culture to use.</param>
        private static void WritePermissionProperties(JObject target, PermissionedElementLocalizer localizer, string culture)
        {
            // Adds a nested Permissions object only when at least one permission has text for the
            // culture.
            if (localizer.Permissions.Any())
            {
                JObject permissions = new JObject();

                // Permissions are sorted by name for a fixed output order, like every other
                // section.
                foreach (var p in localizer.Permissions.OrderBy(ent => ent.Name))
                {
                    JObject permission = new JObject();
                    WriteModelElementProperties(permission, p, culture);
                    WriteStringLocalizerConditionally(permission, "ErrorMessage", p.ErrorMessage, culture);

                    if (permission.Count > 0)
                        permissions.Add(p.Name, permission);
                }

                if (permissions.Count > 0)
                    target.Add("Permissions", permissions);
            }
        }


        /// <summary>
        /// Reads the properties of the specifed <paramref name="source"/> to the target localizer.
        /// </summary>
        /// <param name="target">The <see cref="ModelElementLocalizer"/> used as target to write to.</param>
        /// <param name="source">The source <see cref="JObject"/>.</param>
        /// <param name="culture">The culture to use.</param>
        private static void ReadModelElementProperties(ModelElementLocalizer target, JObject source, string culture)
        {
            // A missing FriendlyName gives null and leaves the current text for the culture
            // unchanged.
            string readText = (string)source["FriendlyName"];
            if (readText != null)
            {
                target.FriendlyName[culture] = readText;
            }
        }

        /// <summary>
        /// Reads the Permission properties of the specifed <paramref name="source"/> to the target localizer.
        /// </summary>
        /// <param name="target">The <see cref="PermissionedElementLocalizer"/> used as target to write to.</param>
        /// <param name="source">The source <see cref="JObject"/>.</param>
        /// <param name="culture">The culture to use.</param>
        private static void ReadPermissionProperties(PermissionedElementLocalizer target, JObject source, string culture)
        {
            // Reads the nested block written by WritePermissionProperties; each entry is matched
            // to the target's permission by its JSON name.
            JObject permissions = (JObject)source[("Permissions")];
            if (permissions != null)
            {
                foreach (var p in permissions)
                {
                    var child = p.Value as JObject;
                    if (child != null)
                    {
                        // FriendlyName and ErrorMessage are each applied only if present in the
                        // entry.
                        ReadModelElementProperties(target.Permissions[p.Key], child, culture);

                        string readText = (string)child[("ErrorMessage")];
                        if (readText != null)
                        {
                            target.Permissions[p.Key].ErrorMessage[culture] = readText;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Reads the permission (4 eyes) properties of the specifed <paramref name="source"/> to the target localizer.
        /// </summary>
        /// <param name="target">The <see cref="PermissionLocalizer"/> used as target to write to.</param>
        /// <param name="source">The source <see cref="JObject"/>.</param>
        /// <param name="culture">The culture to use.</param>
        private static void ReadPermissionProperties(PermissionLocalizer target, JObject source, string culture)
        {
            // Reads the flat shape written by WritePermission, with FriendlyName and ErrorMessage
            // directly on the source object.
            ReadModelElementProperties(target, source, culture);

            string readText = (string)source[("ErrorMessage")];
            if (readText != null)
            {
                target.ErrorMessage[culture] = readText;
            }
        }
    }
}
