/*
 * Serializes a list of entity objects together with the entity types that are not part of the
 * model. Those types travel in an AnonymousTypes array ahead of the Items array. Read builds a
 * name-to-type dictionary from the anonymous types it has already seen and hands it to the item
 * reader. AnonymousTypes must therefore come first in the stream, and Write always puts it first.
 * Two helpers collect such anonymous types, either from a flat list or by following relations, for
 * callers to place into AnonynmousTypes before writing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Simple container class for collections of EntityObjects.
    /// </summary>
    public class JsonEntityObjectList
    {
        /// <summary>
        /// Gets or sets the anonynmous types.
        /// </summary>
        /// <value>The anonynmous types.</value>
        public IEnumerable<ModelEntityBase> AnonynmousTypes { get; set; }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>The items.</value>
        public IEnumerable<EntityObject> Items { get; set; }

        /// <summary>
        /// Reads from jsonreader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="model">The model.</param>
        /// <param name="environment">The environment.</param>
        /// <returns>JsonEntityObjectList.</returns>
        public static JsonEntityObjectList Read(JsonReader reader, Model model, Environment environment)
        {
            var abort = false;
            var selectResult = new JsonEntityObjectList();
            // Defaults to an empty array, so a stream without AnonymousTypes still yields a
            // non-null type list.
            selectResult.AnonynmousTypes = new ModelEntityBase[0];
            while (!abort)
            {
                abort = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        string propValue = reader.Value as string;
                        switch (propValue)
                        {
                            case "AnonymousTypes":
                                selectResult.AnonynmousTypes = ModelEntityBaseJsonConverter.ReadAnonymousTypeArray(reader, model);
                                break;
                            case "Items":
                                // Built fresh each time Items is met, from the types read so far.
                                var anonymousTypeDictionary = new Dictionary<string, ModelEntityBase>();
                                if (selectResult.AnonynmousTypes != null)
                                {
                                    foreach (var t in selectResult.AnonynmousTypes)
                                    {
                                        // Keyed by type name, so two anonymous types with the same
                                        // name make Add throw ArgumentException.
                                        anonymousTypeDictionary.Add(t.Name, t);
                                    }
                                }
                                
                                selectResult.Items = EntityObjectJsonConverter.ReadHomogenousEntityObjectArray(reader, model, anonymousTypeDictionary, environment);
                                break;
                        }

                        break;
                    case JsonToken.EndObject:
                        abort = true;
                        break;
                }
            }

            return selectResult;
        }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The JSON writer.</param>
        /// <param name="model">The domain model.</param>
        /// <param name="selectResult">The select result to be serialized.</param>
        public static void Write(JsonWriter writer, Model model, JsonEntityObjectList selectResult)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("AnonymousTypes");
            // Null collections are written as JSON null rather than omitted, so both property
            // names always appear.
            if (selectResult.AnonynmousTypes != null)
            {
                ModelEntityBaseJsonConverter.WriteAnonymousTypeArray(writer, model, selectResult.AnonynmousTypes);
            }
            else
            {
                writer.WriteNull();
            }

            writer.WritePropertyName("Items");

            if (selectResult.Items != null)
            {
                // Each call passes a new, empty Guid set, so nothing recorded in it carries over
                // between lists.
                EntityObjectJsonConverter.WriteHomogenousEntityObjectArray(selectResult.Items, writer, new HashSet<System.Guid>());
            }
            else
            {
                writer.WriteNull();
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Find anonymous types in entity object list
        /// </summary>
        /// <param name="entityObjects">The entity objects.</param>
        /// <param name="model">The domain model.</param>
        /// <returns>IEnumerable&lt;ModelEntityBase&gt;.</returns>
        public static IEnumerable<ModelEntityBase> FindAnonymousTypes(IEnumerable<EntityObject> entityObjects, Model model)
        {
            // Skips null objects, takes each object's entity type, keeps the types not in
            // model.Entities and removes repeats. For objects of types A, A and B where only A
            // belongs to the model, the result is just B.
            return entityObjects.Where(x => x != null).Select(i => i.Entity).Where(me => !model.Entities.Contains(me)).Distinct().ToArray();
        }

        /// <summary>
        /// Finds the anonymous types along relations.
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        /// <param name="model">The domain model.</param>
        /// <param name="target">The target.</param>
        public static void FindAnonymousTypesAlongRelations(EntityObject entityObject, Model model, HashSet<ModelEntityBase> target)
        {
            FindAnonymousTypesAlongRelations(entityObject, model, target, new HashSet<EntityObject>());
        }

        private static void FindAnonymousTypesAlongRelations(EntityObject entityObject, Model model, HashSet<ModelEntityBase> target, HashSet<EntityObject> visited)
        {
            // Only types outside the model are collected and followed; at a model entity the walk
            // stops and its related objects are not visited. Each object is visited only once.
            if (!model.Entities.Contains(entityObject.Entity) && visited.Add(entityObject))
            {
                target.Add(entityObject.Entity);

                // Follows each relation of the object's type; members that are null or not an
                // EntityObject are skipped.
                foreach (var r in entityObject.Entity.Relations)
                {
                    var o = entityObject.GetMember(r.Name) as EntityObject;
                    if (o != null)
                    {
                        FindAnonymousTypesAlongRelations(o, model, target, visited);
                    }
                }
            }
        }
    }
}
