/*
 * Converts EntityObject graphs to and from JSON with Json.NET in two formats: a keyed form, where
 * each object is a JSON object with named members, and a compact homogenous form, where a schema
 * for the entity type is written once and each object becomes a positional array that follows it.
 * In both formats an object that was already emitted is written again only by its ObjectUuid. The
 * writers track this with a HashSet of written Guids, and the readers resolve it through a
 * Guid-to-EntityObject cache that they fill as objects are created. The keyed reader loads each
 * object into a JObject and passes it to HandleMembers, which builds name/value pairs for
 * CreateEntityObject. The homogenous reader walks the token stream directly and depends on the
 * writer's exact token order. Typed property values are converted by write/read functor pairs
 * chosen per property type, and the non-public States of an entity are reached through reflection.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.JsonConverters
{
    // This class aims at implementing custom serialization and deserialization rules for EntityObjects  
    // to harmonize with the .NET binding  
    public class EntityObjectJsonConverter
    {
        /// <summary>
        /// Reads one property value with the reader already on that value's first token and must
        /// leave it on the value's last token; the homogenous reader calls it once per schema
        /// property and passes an Environment as the last argument.
        /// </summary>
        public delegate object FromJson(JsonReader reader, Model model, Dictionary<string, ModelEntityBase> anonymousTypes, Environment environment);
        /// <summary>
        /// Writes one property value as exactly one JSON token or structure, so that every property
        /// keeps its position in a homogenous element.
        /// </summary>
        public delegate void ToJson(object value, JsonWriter writer);

        /// <summary>
        /// Turns the integers that the homogenous writer emits for InitialMemberPermissions back
        /// into PermissionType values; the reader indexes it directly, so an integer that is not a
        /// key here throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<int, PermissionType> PermissionMapping;
        /// <summary>
        /// Maps state names produced by MemberStatus.ToString to their values, and the homogenous
        /// reader uses it in place of Enum.Parse; only the three names added in the static
        /// constructor are recognised, and any other string throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, MemberStatus> FastMemberStatusLookup;

        /// <summary>
        /// Fills both lookup tables once, before any member of the converter is used.
        /// </summary>
        static EntityObjectJsonConverter()
        {
            PermissionMapping = new Dictionary<int, PermissionType>();
            FastMemberStatusLookup = new Dictionary<string, MemberStatus>();
            PermissionMapping.Add(0, PermissionType.None);
            PermissionMapping.Add(2, PermissionType.Insert);
            PermissionMapping.Add(4, PermissionType.Update);
            PermissionMapping.Add(8, PermissionType.Delete);
            PermissionMapping.Add(1, PermissionType.Read);
            PermissionMapping.Add(15, PermissionType.Write);
            PermissionMapping.Add(16, PermissionType.Execute);
            PermissionMapping.Add(32, PermissionType.Allowed);
            FastMemberStatusLookup.Add(MemberStatus.Changed.ToString(), MemberStatus.Changed);
            FastMemberStatusLookup.Add(MemberStatus.Initialized.ToString(), MemberStatus.Initialized);
            FastMemberStatusLookup.Add(MemberStatus.NotInitialized.ToString(), MemberStatus.NotInitialized);
        }

        /// <summary>
        /// Schema entry for one non-relation property: its name, its slot in the entity's
        /// ContentMap, and the functor pair that writes and reads its value in the homogenous
        /// format.
        /// </summary>
        public class JsonSchemaProperty
        {
            private int contentMapIndex;
            private string name;
            private ToJson toJson;
            private FromJson fromJson;

            public JsonSchemaProperty(string name, int contentMapIndex, ToJson toJson, FromJson fromJson)
            {
                this.name = name;
                this.contentMapIndex = contentMapIndex;
                this.toJson = toJson;
                this.fromJson = fromJson;
            }

            public string Name
            {
                get { return name; }
            }

            public int ContentMapIndex
            {
                get { return contentMapIndex; }
            }

            public ToJson ToJson
            {
                get { return toJson; }
            }

            public FromJson FromJson
            {
                get { return fromJson; }
            }
        }

        /// <summary>
        /// Schema entry for one relation and the schemas of the entity types it may point to; a
        /// related object that is written in full is prefixed by its type's index in Targets, so
        /// the reader can pick the matching schema.
        /// </summary>
        public class JsonSchemaRelation
        {
            private string name;
            private int contentMapIndex;
            private Dictionary<string, int> targetIndex;
            private JsonSchemaModelEntity[] targets;

            /// <summary>
            /// The name-to-index table is built from the target list, so two targets with the same
            /// ModelEntityName make the constructor throw ArgumentException.
            /// </summary>
            public JsonSchemaRelation(string name, int contentMapIndex, JsonSchemaModelEntity[] targets)
            {
                this.name = name;
                this.contentMapIndex = contentMapIndex;
                this.targets = targets;
                this.targetIndex = new Dictionary<string, int>();
                for (int i = 0; i < targets.Length; i++)
                {
                    targetIndex.Add(targets[i].ModelEntityName, i);
                }
            }

            public string Name
            {
                get { return name; }
            }

            public int ContentMapIndex
            {
                get { return contentMapIndex; }
            }

            public JsonSchemaModelEntity[] Targets
            {
                get { return targets; }
            }

            /// <summary>
            /// Returns the position in Targets of the schema named after the target's entity type;
            /// a name that is not among the targets throws KeyNotFoundException from the
            /// dictionary.
            /// </summary>
            public int GetIndexForTargetType(string targetModelEntityName)
            {
                return targetIndex[targetModelEntityName];
            }
        }

        /// <summary>
        /// Schema for one entity type. Properties and Relations are assigned after construction, so
        /// a schema can be registered in a lookup before its relations are built, and a recursive
        /// relation can then point back at the same instance.
        /// </summary>
        public class JsonSchemaModelEntity
        {
            private string modelEntityName;
            private JsonSchemaProperty[] properties;
            private JsonSchemaRelation[] relations;
            private ModelEntityBase modelEntity;

            public JsonSchemaModelEntity(string modelEntityName, ModelEntityBase modelEntity)
            {
                this.modelEntityName = modelEntityName;
                this.modelEntity = modelEntity;
            }

            public string ModelEntityName
            {
                get { return modelEntityName; }
            }

            public ModelEntityBase ModelEntity
            {
                get { return modelEntity; }
            }

            public JsonSchemaProperty[] Properties
            {
                get { return properties; }
                set { properties = value; }
            }

            public JsonSchemaRelation[] Relations
            {
                get { return relations; }
                set { relations = value; }
            }
        }

        /// <summary>
        /// Reads keyed-format objects until the closing bracket. The reader may start before or on
        /// StartArray: every StartObject becomes one object (JObject.Load consumes the whole
        /// object), and the first EndArray or EndObject ends the loop. An empty {} element, or a
        /// reference-only element whose Guid is not yet cached, adds null to the result list.
        /// </summary>
        public static List<EntityObject> ReadEntityObjectArray(JsonReader reader, Dictionary<string, ModelEntityBase> anonymousTypes, Model model, Environment environment)
        {
            // One cache is shared by all elements, so an element that appears later as
            // {ObjectUuid} alone resolves to the instance read earlier in the same array.
            Dictionary<Guid, EntityObject> objectCache = new Dictionary<Guid, EntityObject>();
            var resultObjects = new List<EntityObject>();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.StartObject)
                {
                    var eo = ReadEntityObject(reader, anonymousTypes, model, environment, objectCache);
                    resultObjects.Add(eo);
                }
                else if (reader.TokenType == JsonToken.EndObject ||
                         reader.TokenType == JsonToken.EndArray)
                {
                    break;
                }
            }
            return resultObjects;
        }

        /// <summary>
        /// Loads the whole object at the reader into a JObject; an empty object {} yields null
        /// instead of an entity.
        /// </summary>
        public static EntityObject ReadEntityObject(JsonReader reader, Dictionary<string, ModelEntityBase> anonymousTypes, Model model, Environment environment, Dictionary<Guid, EntityObject> alreadyLoaded)
        {
            // read the json object first
            JObject entityObject = JObject.Load(reader);
            if (entityObject.HasValues)
            {
                return ReadEntityObject(entityObject, anonymousTypes, model, environment, alreadyLoaded);
            }
            return null;
        }

        /// <summary>
        /// Rebuilds one object from the keyed format written by WriteEntityObject. The entity type
        /// is looked up first in model and then in anonymousTypes, the member counts are checked,
        /// HandleMembers collects the member values, and the entity is created and registered in
        /// alreadyLoaded. The flags, versions, States and InitialMemberPermissions from the JSON
        /// are applied after creation, so they replace whatever creation set.
        /// </summary>
        public static EntityObject ReadEntityObject(JObject obj, Dictionary<string, ModelEntityBase> anonymousTypes, Model model, Environment environment,
            Dictionary<Guid, EntityObject> alreadyLoaded)
        {
            // retrieve type of Entity
            Guid uuid = new Guid(obj["ObjectUuid"].Value<string>());

            // WriteEntityObject writes only ObjectUuid for an object it has already written, so a
            // missing ModelEntityName marks a reference. If the referenced object is not in
            // alreadyLoaded the result is null, and HandleMembers then keeps the relation's Guid
            // instead.
            if (obj["ModelEntityName"] == null)
            {
                EntityObject foundObject = null;
                alreadyLoaded.TryGetValue(uuid, out foundObject);
                return foundObject;
            }
            string modelEntityName = obj["ModelEntityName"].Value<string>();

            // Entity internals
            ulong creationVersion = Convert.ToUInt64(obj["CreationVersion"].Value<object>());
            // WriteEntityObject writes both versions as strings; Value<object> returns the raw
            // token value, and Convert.ToUInt64 accepts either that string or a JSON integer.
            ulong lastUpdateVersion = Convert.ToUInt64(obj["LastUpdateVersion"].Value<object>());
            bool isNew = obj["IsNew"].Value<bool>();
            bool isChanged = obj["IsChanged"].Value<bool>();
            bool isDeleted = obj["IsDeleted"].Value<bool>();

            // Both arrays must be present; a missing member makes the as-cast yield null, and the
            // Count below then fails.
            JArray statesObject = obj["States"] as JArray;
            JArray permissionsObject = obj["InitialMemberPermissions"] as JArray;

            MemberStatus[] states = new MemberStatus[statesObject.Count];
            PermissionType[] initialMemberPermissions = new PermissionType[permissionsObject.Count];

            // States is a non-public instance property of EntityObject, so it is read and written
            // through reflection here and in the writers.
            PropertyInfo statesProperty = typeof(EntityObject).GetProperty("States", BindingFlags.Instance | BindingFlags.NonPublic);

            ModelEntityBase modelEntity = null;

            // A name known to the model takes precedence over one in anonymousTypes; when model is
            // null only anonymousTypes is consulted, and a name found in neither aborts with an
            // exception.
            if (model != null && model.Entities.Contains(modelEntityName))
                modelEntity = model.Entities[modelEntityName];
            else if (anonymousTypes.ContainsKey(modelEntityName))
            {
                modelEntity = anonymousTypes[modelEntityName];
            }
            else
            {
                throw new Exception("Unknown model entity name: " + modelEntityName);
            }

            // Each property and each relation takes one slot in the content map, so an entity with
            // 5 properties and 2 relations needs exactly 7 states; a count that does not match is
            // rejected before any object is created.
            int contentMapCount = modelEntity.Properties.Count + modelEntity.AllRelations.Count;

            if (statesObject.Count != contentMapCount)
            {
                throw new ArgumentException("supplied " + statesObject.Count +
                    " States, but model entity of type " + modelEntityName + " requires " + contentMapCount);
            }

            // InitialMemberPermissions needs the same number of entries as States, one per content
            // map slot.
            int permissionsCount = modelEntity.Properties.Count + modelEntity.AllRelations.Count;
            if (permissionsObject.Count != permissionsCount)
            {
                throw new ArgumentException("supplied " + permissionsObject.Count +
                    " InitialMemberPermissions, but model entity of type " + modelEntityName + " requires " + contentMapCount);
            }

            // create dictionary containing the database column names and appropriate .NET object instances
            var kvp = HandleMembers(obj, model, modelEntity, (o, m, e) => ReadEntityObject(o, anonymousTypes, m, environment, e), (o, m) => ReadEntityObject(o, anonymousTypes, m, environment, alreadyLoaded));

            // In the HandleMembers call above, collection items are read with the cache that
            // HandleMembers supplies, while single relations share alreadyLoaded with this call.
            // The entity is created under the Guid taken from the JSON.
            var eObject = modelEntity.CreateEntityObject<EntityObject>(uuid, kvp, true, false, true, environment);

            // Registration happens only after the members have been read, so a nested
            // back-reference to this object met inside HandleMembers finds no entry. A second
            // object with the same ObjectUuid in the same cache makes Add throw.
            alreadyLoaded.Add(eObject.ObjectUuid, eObject);

            // assign entity internals
            eObject.IsNew = isNew;
            eObject.IsChanged = isChanged;
            eObject.IsDeleted = isDeleted;
            eObject.CreationVersion = creationVersion;
            eObject.LastUpdateVersion = lastUpdateVersion;

            for (int i = 0; i < statesObject.Count; i++)
            {
                // Enum.Parse turns each name written by WriteStates back into its value; an
                // unknown name throws ArgumentException.
                states[i] = (MemberStatus) Enum.Parse(typeof (MemberStatus), statesObject[i].Value<string>());
            }
            // With zero members, the States array set during creation is left as it is.
            if (states.Length > 0)  // strictly speaking not correct, refactoring CreateEntityObject is a big job, this is a minor tricky that doesn't show due to initialization of EntityObjects
                statesProperty.SetValue(eObject, states, null);

            for (int i = 0; i < permissionsObject.Count; i++)
            {
                // WritePermissions emits integers, which Value<string> turns into digit strings
                // such as "1"; Enum.Parse accepts a numeric string as an underlying value.
                initialMemberPermissions[i] = (PermissionType)Enum.Parse(typeof(PermissionType), permissionsObject[i].Value<string>());
            }
            eObject.InitialMemberPermissions = initialMemberPermissions;

            // Permissions are refreshed only when an environment is given, and only after the
            // flags, States and initial permissions are in place.
            if (environment != null)
                PermissionEvaluator.RefreshPermissions(eObject, environment);

            return eObject;
        }

        /// <summary>
        /// Writes keyed-format objects into one JSON array and shares writtenObjects across all
        /// elements, so an object that repeats in the list or is reached through a relation is
        /// written in full only once.
        /// </summary>
        public static void WriteEntityObjectArray(IEnumerable<EntityObject> entityObjects, JsonWriter writer, HashSet<Guid> writtenObjects)
        {
            writer.WriteStartArray();
            foreach (var e in entityObjects)
            {
                WriteEntityObject(e, writer, writtenObjects);
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Writes {"Schema": ..., "Values": [...]}. The schema is built from the entity type of the
        /// first non-null object, and every element is then written with that one schema. Null
        /// elements become JSON null in Values. A null or empty sequence produces just {}, and a
        /// sequence that holds only nulls gets a null Schema and a Values array of nulls.
        /// </summary>
        public static void WriteHomogenousEntityObjectArray(IEnumerable<EntityObject> entityObjects, JsonWriter writer, HashSet<Guid> writtenObjects)
        {
            writer.WriteStartObject();
           
            if(entityObjects != null && entityObjects.Any())
            {            
                var firstNonNullEntityObject = entityObjects.FirstOrDefault(e => (e != null));
                if(firstNonNullEntityObject != null)
                {
                    // Each array builds its own schema tree from a fresh dictionary, memoised by
                    // entity Guid within that tree.
                    var schema = BuildSchema(firstNonNullEntityObject.Entity, new Dictionary<Guid, JsonSchemaModelEntity>());
                    // The schema has to come before Values, because
                    // ReadHomogenousEntityObjectArray decodes the values with the schema it has
                    // already read.
                    writer.WritePropertyName("Schema"); // generate a JSON schema that identifies the members of the EntityObject
                    WriteSchema(schema, writer, new HashSet<JsonSchemaModelEntity>());
                    writer.WritePropertyName("Values");
                    writer.WriteStartArray();
                    foreach (var e in entityObjects)
                    {
                        if (e != null)
                            WriteHomogenousEntityObject(e, schema, writer, writtenObjects);
                        else
                            writer.WriteNull();
                    }
                    writer.WriteEndArray();
                }
                else
                {
                    // write null values in the place of schema and values
                    writer.WritePropertyName("Schema");
                    // ReadSchema returns null for this token, and the values reader returns null
                    // for each null element, so the element count and positions are kept.
                    writer.WriteNull();
                    writer.WritePropertyName("Values");
                    writer.WriteStartArray();
                    foreach (var e in entityObjects)
                    {
                        writer.WriteNull();
                    }
                    writer.WriteEndArray();
                }
                
            }
            writer.WriteEndObject();
        }

        /// <summary>
        /// Reads the object written by WriteHomogenousEntityObjectArray. It works whether the
        /// reader starts before the wrapper's StartObject or already on it, as it does when called
        /// from a collection functor. ReadSchema and the values reader consume their own nested
        /// tokens, so the first EndObject this loop sees belongs to the wrapper and ends the read.
        /// </summary>
        public static IEnumerable<EntityObject> ReadHomogenousEntityObjectArray(JsonReader reader, Model modelBase, Dictionary<string, ModelEntityBase> additionalTypes, Environment environment)
        {
            JsonSchemaModelEntity schema = null;
            Dictionary<Guid, EntityObject> entityObjectCache = new Dictionary<Guid, EntityObject>();
            IEnumerable<EntityObject> entityObjects = null;

            bool finished = false;
            while (!finished && reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.Null:
                        // A null where the wrapper object is expected means the whole collection
                        // is null, which is different from an empty one.
                        return null;
                    case JsonToken.StartObject:
                        // must be the schema                        
                        break;                        
                    case JsonToken.PropertyName:
                        var propertyName = (string) reader.Value;
                        if (propertyName == "Schema")
                        {
                            // Schemas are shared by entity name within this one tree, so a target
                            // written as {ModelEntityName} only resolves to the schema instance
                            // being filled higher up.
                            var deserializedSchemas = new Dictionary<string, JsonSchemaModelEntity>();
                            schema = ReadSchema(reader, modelBase, additionalTypes, deserializedSchemas);
                        }
                        else if (propertyName == "Values")
                        {
                            // read the homogenous entity object array
                            entityObjects = ReadHomogenousEntityObjectArrayValues(reader, schema, entityObjectCache, environment, modelBase, additionalTypes);
                        }
                        break;   
                    case JsonToken.EndObject:
                        finished = true;
                        break;
                    default:
                        break;
                }
            }

            // A wrapper without Values, such as the {} written for an empty sequence, yields an
            // empty list rather than null.
            return entityObjects ?? new List<EntityObject>();
        }

        /// <summary>
        /// Expects the reader on the Values property name. It reads the StartArray and then one
        /// element per call, until ReadHomogenousEntityObject reports the closing bracket. Null
        /// elements are kept as null entries, so each position matches the written sequence.
        /// </summary>
        public static IEnumerable<EntityObject> ReadHomogenousEntityObjectArrayValues(JsonReader reader, JsonSchemaModelEntity schema, Dictionary<Guid, EntityObject> objectCache, Environment environment, Model model, Dictionary<string, ModelEntityBase> additionalTypes)
        {
            bool finished = false;
            var resultObjects = new List<EntityObject>();
            // Moves from the property name to the array's opening bracket.
            reader.Read();
            Assert(reader.TokenType == JsonToken.StartArray, "expected start of array for entity object array values");
            while (!finished)
            {
                var eo = ReadHomogenousEntityObject(reader, schema, objectCache, environment, model, additionalTypes, out finished);
                if (!finished)
                    resultObjects.Add(eo);
            }
            Assert(reader.TokenType == JsonToken.EndArray, "expected end of array for entity object array values");
            return resultObjects;
        }



        /// <summary>
        /// Throws a plain Exception carrying the message when the condition is false; the readers
        /// use it to stop at the first unexpected token.
        /// </summary>
        private static void Assert(bool v, string message)
        {
            if (!v)
            {
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Writes one object as a positional array: uuid, CreationVersion, LastUpdateVersion,
        /// IsNew, IsChanged, IsDeleted, member permissions, InitialPermission, states, then every
        /// schema property and every schema relation. ReadHomogenousEntityObject reads strictly by
        /// position, so this order and the one-token-per-slot rule must stay in step with it.
        /// </summary>
        public static void WriteHomogenousEntityObject(EntityObject eo, JsonSchemaModelEntity schema, JsonWriter writer, HashSet<Guid> writtenObjects)
        {
            writer.WriteStartArray();
            writer.WriteValue(eo.ObjectUuid.ToString());
            // Only the first occurrence carries data; every later occurrence shrinks to [uuid],
            // which the reader resolves from its cache.
            if (!writtenObjects.Contains(eo.ObjectUuid))
            {
                // write only if it's not been written already
                writtenObjects.Add(eo.ObjectUuid);
                writer.WriteValue(eo.CreationVersion);
                writer.WriteValue(eo.LastUpdateVersion);
                writer.WriteValue(eo.IsNew);
                writer.WriteValue(eo.IsChanged);
                writer.WriteValue(eo.IsDeleted);
                // initial permissions
                if (eo.InitialMemberPermissions.Length > 0)
                {
                    // With three members that all have the same permission, one integer is written
                    // instead of an array of three equal integers; the reader tells the two forms
                    // apart by the Integer or StartArray token.
                    if (eo.InitialMemberPermissions.All(t => t == eo.InitialMemberPermissions[0])) // optimization for when all permissions are the same
                    {
                        writer.WriteValue(Convert.ToInt32(eo.InitialMemberPermissions[0]));
                    }
                    else
                    {
                        writer.WriteStartArray();
                        foreach (var p in eo.InitialMemberPermissions)
                        {
                            writer.WriteValue(Convert.ToInt32(p));
                        }
                        writer.WriteEndArray();
                    }
                }
                else
                {
                    // write empty array
                    writer.WriteStartArray();
                    // WriteEnd closes the empty array; the reader reads StartArray, sees EndArray
                    // next, and stores no entries.
                    writer.WriteEnd();
                }
                // Written as an integer; the reader parses its text with Enum.Parse, which accepts
                // a numeric string as the underlying value.
                writer.WriteValue(Convert.ToInt32(eo.InitialPermission));

                PropertyInfo statesProperty = typeof(EntityObject).GetProperty("States", BindingFlags.Instance | BindingFlags.NonPublic);
                
                // Holds one status per content map slot, read through reflection as in the keyed
                // writer.
                MemberStatus[] states = statesProperty.GetValue(eo, null) as MemberStatus[];
                if (states.Length > 0)
                {
                    if (states.All(t => t == states[0])) // optimization for when all states are the same
                    {
                        // A single state name is written as a string instead of an array; the
                        // reader checks for a String token before an array.
                        writer.WriteValue(states[0].ToString());
                    }
                    else
                    {
                        writer.WriteStartArray();
                        foreach (var state in states)
                        {
                            writer.WriteValue(state.ToString());
                        }
                        writer.WriteEndArray();
                    }
                }
                else
                {
                    // write empty array
                    writer.WriteStartArray();
                    writer.WriteEnd();
                }


                // write all properties in the same order of the json schema
                foreach (var property in schema.Properties)
                {
                    // if the member is not visible to the user, just write null, regardless of the actual value of the member.
                    object value = eo.HasReadPermission(eo.Entity.ContentMap.ModelElements[property.ContentMapIndex]) ? eo.GetMember(property.ContentMapIndex) : null;                    
                    // The functor writes exactly one token or structure, even for null, so the
                    // next property starts where the reader expects it.
                    property.ToJson(value, writer);
                }

                // write all relations in the same order as the json schema
                foreach (var relation in schema.Relations)
                {
                    // if the member is not visible to the user, just write null, regardless of the actual value of the member. this is an optimization when the target is large...
                    object value = eo.HasReadPermission(eo.Entity.ContentMap.ModelElements[relation.ContentMapIndex]) ? eo.GetMember(relation.Name) : null;
                    
                    // The value is written in one of three shapes, which the reader distinguishes
                    // by token type: null, a wrapped object [index, element], or a Guid string.
                    if (value != null)
                    {
                        var target = value as EntityObject;
                        if (target != null)
                        {
                            // the target is an EntityObject instance
                            // We need to find the properly typed relation to write this single 
                            // related entity object using the correct schema. To do this we will use the
                            // array syntax to indicate the target index type

                            // first find the appropriate type index
                            var targetTypeIndex = relation.GetIndexForTargetType(target.ModelEntityName);
                            // write the array begin
                            writer.WriteStartArray();
                            // write the index
                            writer.WriteValue(targetTypeIndex);
                            // write the homogenous entity object
                            WriteHomogenousEntityObject(target, relation.Targets[targetTypeIndex], writer, writtenObjects);

                            // write the array end
                            writer.WriteEndArray();
                        }
                        else
                        {
                            // A boxed Guid unboxes into Guid? through as; any other runtime type
                            // leaves guidOnly null and reaches the exception.
                            var guidOnly = value as Guid?;
                            if (guidOnly != null)
                            {
                                // the target has not been loaded yet, see if we had something in it
                                writer.WriteValue(guidOnly.Value.ToString());
                            }
                            else
                            {
                                throw new Exception("GetMember on relation returned neither an EntityObject nor a Guid");
                            }
                        }
                    }
                    else
                    {
                        writer.WriteNull();
                    }
                }
            }
            // Closes this element's array, which is also where the reader's final Read for this
            // element lands.
            writer.WriteEndArray();
        }

        /// <summary>
        /// Reads one positional array written by WriteHomogenousEntityObject. done becomes true
        /// only when the enclosing array's EndArray appears where an element would start; a null
        /// element returns null with done false. A Guid that is already cached and is followed
        /// directly by EndArray is a reference, and the cached instance is returned. Otherwise the
        /// remaining slots are read in the writer's order, and the reader finishes on this
        /// element's closing bracket.
        /// </summary>
        public static EntityObject ReadHomogenousEntityObject(JsonReader reader, JsonSchemaModelEntity schema, Dictionary<Guid, EntityObject> entityObjectCache, Environment environment, Model model, Dictionary<string, ModelEntityBase> additionalTypes, out bool done)
        {            
            reader.Read(); // we want to skip the comma between values (object start)
            if (reader.TokenType == JsonToken.EndArray)
            {
                done = true;
                return null;
            }
            else if (reader.TokenType == JsonToken.Null)
            {
                // this is a weird case, a null entity object should not have been written but for some reason we encountered it in JSVC deserialization
                // not sure this is 100% OK, but till now it made no synchronization problem
                done = false;
                return null;
            }
            // Moves from the element's StartArray to its first slot, the Guid string.
            reader.Read();
            Guid? guid = null;            
            guid = Guid.Parse((string)reader.Value);
            EntityObject eo = null;
            // see if this guid is already present in our database cache
            if (entityObjectCache.TryGetValue(guid.Value, out eo))
            {
                // we could do sanity check such as comparing last update versions,
                // but it should not happen anyway...  
                // however we still need to read the rest of the corresponding homogenous entity object and verify it has the same guid

                reader.Read();
                // A cached Guid followed at once by the closing bracket is the [uuid] shape that
                // the writer uses for an object it has already emitted.
                if (reader.TokenType == JsonToken.EndArray)
                {
                    done = false;
                    // The reader is left on this element's closing bracket, the same position the
                    // full read path ends on.
                    return eo;
                }
                else
                {
                    // nonmatching homogenous entity object array, throw away and synchronize
                    eo = null;
                }
            }
            reader.Read();
            // Json.NET reports the version tokens as boxed integers, which Convert.ToUInt64 turns
            // back into ulong.
            ulong creationVersion = Convert.ToUInt64(reader.Value);
            reader.Read();
            ulong lastUpdateVersion = Convert.ToUInt64(reader.Value);
            reader.Read();
            // The direct casts need Boolean tokens; any other token type throws
            // InvalidCastException.
            bool isNew = (bool)reader.Value;
            reader.Read();
            bool isChanged = (bool)reader.Value;
            reader.Read();
            bool isDeleted = (bool)reader.Value;

            // Create the entity
            eo = schema.ModelEntity.CreateEntityObject<EntityObject>(guid.Value, null, false, false, true, environment);
            // Add to cache
            entityObjectCache.Add(guid.Value, eo);
            // Read permissions and states array/values
            PermissionType[] initialMemberPermissions = new PermissionType[schema.ModelEntity.ContentMap.Count];
            // The entity is created with no member values, and it is cached before its relations
            // are read, so a nested element that refers back to this Guid resolves to this
            // instance.
            reader.Read();
            if (reader.TokenType == JsonToken.Integer)
            {
                // all permissions are the same
                var permission = PermissionMapping[Convert.ToInt32(reader.Value)];
                // A single integer is spread over all ContentMap.Count slots; for example, with 4
                // slots every entry gets the one mapped permission.
                for (int i = 0; i < schema.ModelEntity.ContentMap.Count; i++)
                {
                    initialMemberPermissions[i] = permission;
                }
            }
            else if (reader.TokenType == JsonToken.StartArray)
            {
                // read individual array
                reader.Read(); // go past the start array
                int p = 0;
                while (reader.TokenType != JsonToken.EndArray)
                {
                    // An array longer than ContentMap.Count throws IndexOutOfRangeException, and a
                    // shorter one leaves the remaining slots at the enum's default value.
                    initialMemberPermissions[p] = PermissionMapping[Convert.ToInt32(reader.Value)];
                    reader.Read();
                    p++;
                }
            }
            else
            {
                throw new Exception("expected start array or string for initial permissions.");
            }
            // Member permissions are set before any property is read, because each property's
            // storage below is decided by HasInitialMemberPermission.
            eo.InitialMemberPermissions = initialMemberPermissions;

            reader.Read();
            // The token is an integer from the writer; its text is parsed as an underlying
            // PermissionType value.
            PermissionType initialPermission = (PermissionType) Enum.Parse(typeof(PermissionType), reader.Value.ToString());
            eo.InitialPermission = initialPermission;

            MemberStatus[] states = new MemberStatus[schema.ModelEntity.ContentMap.Count];
            reader.Read();                        
            if (reader.TokenType == JsonToken.String)
            {
                // all states are the same
                var state = FastMemberStatusLookup[(string)reader.Value];
                // Like permissions, a single state string fills every content map slot.
                for (int i = 0; i < schema.ModelEntity.ContentMap.Count; i++)
                {
                    states[i] = state;
                }
            }
            else if (reader.TokenType == JsonToken.StartArray)
            {
                // read individual states
                reader.Read(); // go past the start array
                int s = 0;
                while (reader.TokenType != JsonToken.EndArray)
                {
                    // Entries are decoded by name through the fast lookup; a name outside the
                    // three known statuses throws.
                    states[s] = FastMemberStatusLookup[(string)reader.Value]; 
                    reader.Read();
                    s++;
                }
            }
            else
            {
                throw new Exception("expected string or start array for member states.");
            }

            // read the properties
            foreach (var property in schema.Properties)
            {
                // read the next value.
                reader.Read();

                // we need to get the value BEFORE checking for permissions, since serialization requires it! (such as for listserver detection)
                object value = reader.Value;
                // The functor reads the current token, or the whole nested structure for a
                // collection, before the permission test runs, so the stream position stays
                // correct even when the value is discarded.
                value = property.FromJson(reader, model, additionalTypes, environment);
                // Only members that are initially readable are stored; the value of any other
                // member is read and then dropped.
                if (PermissionEvaluator.HasInitialMemberPermission(eo, property.ContentMapIndex, PermissionType.Read))
                {
                    eo.SetMember(property.ContentMapIndex, value, true, false);
                }
            }

            // read the relations
            foreach (var relation in schema.Relations)
            {
                reader.Read();

                // When the initial permission is None, nothing is assigned to the relation and
                // only the token just read is consumed.
                if (eo.InitialMemberPermissions[relation.ContentMapIndex] != PermissionType.None)
                {
                    // might be an array or a guid or null                
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        // potentially complicated object
                        reader.Read();
                        // A wrapped relation is [index, element]; the index selects which target
                        // schema the nested element was written with.
                        Assert(reader.TokenType == JsonToken.Integer, "expected index to target type");
                        // Json.NET boxes JSON integers as long, which is why the unboxing cast is
                        // to long.
                        long index = (long)reader.Value;
                        var targetSchema = relation.Targets[index];

                        bool targetDone = false;

                        // The nested call begins by reading the target's own StartArray and ends
                        // on its closing bracket, so one more Read reaches the wrapper's end.
                        var targetObject = ReadHomogenousEntityObject(reader, targetSchema, entityObjectCache, environment, model, additionalTypes, out targetDone);
                        // since it starts with an array, it must also end with an array and json.net's json reader is mighty complicated...
                        // basically because of the reuseValue/child/additionalcontent stuff in there...

                        eo.SetMember(relation.ContentMapIndex, targetObject, true, false);
                        // .. but we don't know for sure, so we check :)
                        reader.Read();
                        // After the nested element, the wrapper's EndArray must be next; anything
                        // else means the stream and the schema disagree.
                        Assert(reader.TokenType == JsonToken.EndArray, "expected end array for the current relation");
                        // This should be true, arrays are not supposed to JSON serialized for other situations (without a guid), and since the 
                        // JSON serialization for EntityObject collection relations have the same weird JSON reader issues as with the array wrapping anyway...
                    }
                    else if (reader.TokenType == JsonToken.String)
                    {
                        // may be a potentially complicated object but we haven't read it yet.
                        // OR the target is not available in the cache (yet)
                        Guid targetGuid = Guid.Empty;
                        // A Guid string is resolved through the same cache that holds every object
                        // created in this read.
                        if (Guid.TryParse((string)reader.Value, out targetGuid))
                        {
                            EntityObject targetObject = null;
                            if (entityObjectCache.TryGetValue(targetGuid, out targetObject))
                            {
                                eo.SetMember(relation.ContentMapIndex, targetObject, true, false);
                            }
                            else
                            {
                                // A target that is not in the cache is recorded as an identifier
                                // under the relation's name instead of being set as a member.
                                eo.RelationIdentifiers[relation.Name] = targetGuid;
                            }
                        }
                        else
                        {
                            throw new Exception("relation guid identifier could not be parsed");
                        }
                    }
                    else if (reader.TokenType == JsonToken.Null)
                    {
                        // An explicit null clears the relation member.
                        eo.SetMember(relation.ContentMapIndex, null, true, false);
                    }
                }
            }

            // internals
            eo.IsNew = isNew;
            // The flags and versions are assigned after every SetMember call, so the values from
            // the stream are the ones left on the object.
            eo.IsChanged = isChanged;
            eo.IsDeleted = isDeleted;
            eo.CreationVersion = creationVersion;
            eo.LastUpdateVersion = lastUpdateVersion;

            if (environment != null)
                PermissionEvaluator.RefreshPermissions(eo, environment);
            
            // States are restored last through reflection, because setting them can recalculate
            // permissions, as the following lines note.
            PropertyInfo statesProperty = typeof(EntityObject).GetProperty("States", BindingFlags.Instance | BindingFlags.NonPublic);
                        
            // note that setting this property will recalculate the permissions in some cases            
            statesProperty.SetValue(eo, states, null);
            // therefore we recalculate it now
            eo.InitialPermission = initialPermission;

            // Moves onto this element's closing bracket.
            reader.Read(); // should be object end or comma
            done = false;
            return eo;
        }

        /// <summary>
        /// Writes a schema tree as {ModelEntityName, Members:[...]}, where Members lists the nine
        /// fixed header names, then the property names, then one {Name, Targets:[...]} object per
        /// relation. A schema that was already written in this tree is written as {ModelEntityName}
        /// only, which ends recursion on cyclic relations; ReadSchema resolves that short form by
        /// name.
        /// </summary>
        public static void WriteSchema(JsonSchemaModelEntity schema, JsonWriter writer, HashSet<JsonSchemaModelEntity> visitedModelEntities)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("ModelEntityName");
            writer.WriteValue(schema.ModelEntityName);
            // avoid cycles
            if (!visitedModelEntities.Contains(schema))
            {
                // The schema is marked before its relations are written, so a target that leads
                // back to it, directly or through other types, comes out in the short form.
                visitedModelEntities.Add(schema);
                writer.WritePropertyName("Members");
                writer.WriteStartArray();
                // ReadSchemaMembers skips these nine names; the positions of the header slots are
                // fixed by the element writer and reader, not by this list.
                writer.WriteValue("ObjectUuid");
                writer.WriteValue("CreationVersion");
                writer.WriteValue("LastUpdateVersion");
                writer.WriteValue("IsNew");
                writer.WriteValue("IsChanged");
                writer.WriteValue("IsDeleted");
                writer.WriteValue("InitialMemberPermissions");
                writer.WriteValue("InitialPermission");
                writer.WriteValue("States");
                // Property names follow in schema order, which is the order their values take in
                // every element.
                foreach (var p in schema.Properties)
                {
                    writer.WriteValue(p.Name);
                }
                foreach (var r in schema.Relations)
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName("Name");
                    writer.WriteValue(r.Name);
                    writer.WritePropertyName("Targets");
                    writer.WriteStartArray();
                    foreach (var t in r.Targets)
                    {
                        // A relation that targets its own entity type is always written in the
                        // short form.
                        if (t != schema) // avoid cycles
                        {
                            WriteSchema(t, writer, visitedModelEntities);
                        }
                        else
                        {
                            writer.WriteStartObject();
                            writer.WritePropertyName("ModelEntityName");
                            writer.WriteValue(t.ModelEntityName);
                            writer.WriteEndObject();
                        }
                    }
                    writer.WriteEndArray();
                    writer.WriteEndObject();
                }
                writer.WriteEndArray();
            }
            writer.WriteEndObject();
        }

        /// <summary>
        /// Reads one schema object written by WriteSchema, up to its EndObject. The entity type is
        /// found in baseModel first and then in additionalTypes. Schemas are shared by name through
        /// deserializedSchemas, so a short-form reference returns the instance that is being filled
        /// higher up. Members must come after ModelEntityName, because that property sets
        /// currentSchema and modelEntity.
        /// </summary>
        public static JsonSchemaModelEntity ReadSchema(JsonReader reader, Model baseModel, Dictionary<string, ModelEntityBase> additionalTypes, Dictionary<string, JsonSchemaModelEntity> deserializedSchemas)
        {            
            string modelEntityName = string.Empty;
            ModelEntityBase modelEntity = null;

            bool finished = false;            

            JsonSchemaModelEntity currentSchema = null;

            while (!finished && reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.Null:
                        // A null Schema, as written for a sequence of only nulls, returns null.
                        return null;
                    // Reached when the reader starts on the Schema property name; a caller that is
                    // already on StartObject moves straight to the first property name.
                    case JsonToken.StartObject:
                        // do nothing
                        break;
                    case JsonToken.PropertyName:
                        var propertyName = (string) reader.Value;
                        if (propertyName == "ModelEntityName")
                        {
                            reader.Read();
                            modelEntityName = (string)reader.Value;
                            
                            if (!baseModel.Entities.TryGetValue(modelEntityName, out modelEntity))
                            {
                                additionalTypes.TryGetValue(modelEntityName, out modelEntity);
                            }

                            // A second occurrence of a name reuses the existing instance; when it
                            // has Members again, its Properties and Relations are replaced.
                            if (!deserializedSchemas.TryGetValue(modelEntityName, out currentSchema))
                            {                                
                                currentSchema = new JsonSchemaModelEntity(modelEntityName, modelEntity);
                                deserializedSchemas.Add(modelEntityName, currentSchema);
                            }                                                        
                        }
                        else if (propertyName == "Members")
                        {
                                var properties = new List<JsonSchemaProperty>();
                                var relations = new List<JsonSchemaRelation>();
                                
                                // Properties and relations are collected in stream order, which
                                // becomes the positional order used to read every element.
                                ReadSchemaMembers(reader, modelEntity, baseModel, additionalTypes, deserializedSchemas, properties, relations);
                                currentSchema.Properties = properties.ToArray();
                                currentSchema.Relations = relations.ToArray();   
                        }
                        break;
                    // Nested objects are consumed by ReadSchemaMembers, so the first EndObject
                    // seen here belongs to this schema.
                    case JsonToken.EndObject:
                        finished = true;
                        break;
                    default:
                        break;
                }
            }

            return currentSchema;
        }

        /// <summary>
        /// Consumes the Members array up to its EndArray. Each string that is not a fixed header
        /// name becomes a JsonSchemaProperty with its ContentMap index and functors, and each
        /// object becomes a relation through ReadSchemaRelation. The opening StartArray token falls
        /// into the default case.
        /// </summary>
        public static void ReadSchemaMembers(JsonReader reader, ModelEntityBase modelEntity, Model baseModel, Dictionary<string, ModelEntityBase> additionalTypes, Dictionary<string, JsonSchemaModelEntity> deserializedSchemas, List<JsonSchemaProperty> properties, List<JsonSchemaRelation> relations)
        {
            // These names describe the header slots that every element carries, so they get no
            // JsonSchemaProperty.
            HashSet<string> fixedMembers = new HashSet<string>(new string[] { "ObjectUuid", "CreationVersion", "LastUpdateVersion", "IsNew", "IsChanged"
                , "IsDeleted", "InitialMemberPermissions", "States", "InitialPermission" });

            bool finished = false;
            while(!finished && reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.String:
                        string memberName = (string)reader.Value;
                        if (!fixedMembers.Contains(memberName))
                        {
                            int contentMapIndex = modelEntity.ContentMap.TryGetIndex(memberName);
                            ModelProperty prop = modelEntity.Properties[memberName];
                            // The functors come from the local model's property type, not from
                            // anything in the stream, so the writer and the reader must agree on
                            // each property's type.
                            properties.Add(new EntityObjectJsonConverter.JsonSchemaProperty(memberName, contentMapIndex, GetToJsonFunctor(prop), GetFromJsonFunctor(prop)));
                        }
                        break;
                    case JsonToken.StartObject:
                        relations.Add(ReadSchemaRelation(reader, baseModel, additionalTypes, modelEntity, deserializedSchemas));
                        break;
                    case JsonToken.EndArray:
                        finished = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Reads {Name, Targets} for one relation up to its EndObject. The content map index is
        /// looked up by name on the owning entity, and stays -1 when Name never appears.
        /// </summary>
        public static JsonSchemaRelation ReadSchemaRelation(JsonReader reader, Model baseModel, Dictionary<string, ModelEntityBase> additionalTypes, ModelEntityBase ownerModelEntity, Dictionary<string, JsonSchemaModelEntity> deserializedSchemas)
        {
            string relationName = string.Empty;
            int contentMapIndex = -1;

            List <JsonSchemaModelEntity> targets = new List<JsonSchemaModelEntity>();

            bool finished = false;
            
            while(!finished && reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        var propertyName = (string)reader.Value;
                        if (propertyName == "Name")
                        {
                            reader.Read();  // move to the property value
                            relationName = (string)reader.Value;
                            contentMapIndex = ownerModelEntity.ContentMap.TryGetIndex(relationName);
                        }
                        else if (propertyName == "Targets")
                        {
                            // Targets are read into a list and become the relation's target array
                            // in stream order, which is also the order of the indexes the element
                            // writer emitted.
                            ReadSchemaRelationTargets(reader, baseModel, additionalTypes, targets, deserializedSchemas);                            
                        }
                        break;
                    case JsonToken.EndObject:
                        finished = true;
                        break;
                    default:
                        break;
                }
            }

            return new JsonSchemaRelation(relationName, contentMapIndex, targets.ToArray());
        }

        /// <summary>
        /// Reads each target schema in the Targets array until its EndArray; the opening StartArray
        /// token falls into the default case. Each entry may be a full schema or a short-form
        /// reference.
        /// </summary>
        public static void ReadSchemaRelationTargets(JsonReader reader, Model baseModel, Dictionary<string, ModelEntityBase> additionalTypes, List<JsonSchemaModelEntity> targets, Dictionary<string, JsonSchemaModelEntity> deserializedSchemas)
        {
            bool finished = false;
            while (!finished && reader.Read())
            {
                switch(reader.TokenType)
                {
                    case JsonToken.StartObject:
                        // read the model entity name
                        targets.Add(ReadSchema(reader, baseModel, additionalTypes, deserializedSchemas));
                        break;
                    case JsonToken.EndArray:
                        finished = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one object in the keyed format. When writtenObjects is null, every object is
        /// written in full and nothing is tracked. Otherwise the object is marked as written before
        /// its relations are written, so a relation that leads back to it is emitted as
        /// {ObjectUuid} only, which ReadEntityObject treats as a reference.
        /// </summary>
        public static void WriteEntityObject(EntityObject entityObject, JsonWriter writer, HashSet<Guid> writtenObjects)
        {
            writer.WriteStartObject();

            if (writtenObjects != null && writtenObjects.Contains(entityObject.ObjectUuid))
            {
                // A repeat occurrence carries nothing but its identifier.
                WriteProperty("ObjectUuid", entityObject.ObjectUuid.ToString(), writer);
            }
            else
            {
                if (writtenObjects != null)
                    writtenObjects.Add(entityObject.ObjectUuid);

                WriteProperty("ObjectUuid", entityObject.ObjectUuid.ToString(), writer);
                // The versions are written as strings; the reader's Convert.ToUInt64 parses them
                // back. In this format members are read by key, so their order here does not
                // matter.
                WriteProperty("CreationVersion", entityObject.CreationVersion.ToString(), writer);
                WriteProperty("LastUpdateVersion", entityObject.LastUpdateVersion.ToString(), writer);
                WriteProperty("ModelEntityName", entityObject.ModelEntityName, writer);
                WriteProperty("IsNew", entityObject.IsNew, writer);
                WriteProperty("IsChanged", entityObject.IsChanged, writer);
                WriteProperty("IsDeleted", entityObject.IsDeleted, writer);

                // Both States and permissions are always written as arrays with one entry per
                // content map slot, and the reader checks their lengths.
                WriteStates(writer, entityObject);

                WritePermissions(writer, entityObject);

                WriteProperties(writer, entityObject);

                WriteRelations(writer, entityObject, writtenObjects);
            }
            writer.WriteEndObject();
        }

        /// <summary>
        /// WriteValue(object) picks the token type from the runtime type, and a null value writes a
        /// JSON null.
        /// </summary>
        private static void WriteProperty(string name, object value, JsonWriter writer)
        {
            writer.WritePropertyName(name);
            writer.WriteValue(value);
        }

        /// <summary>
        /// Writes one state name per content map slot; ReadEntityObject parses the names back with
        /// Enum.Parse.
        /// </summary>
        private static void WriteStates(JsonWriter writer, EntityObject entityObject)
        {
            PropertyInfo statesProperty = typeof(EntityObject).GetProperty("States", BindingFlags.Instance | BindingFlags.NonPublic);
            MemberStatus[] states = statesProperty.GetValue(entityObject, null) as MemberStatus[];

            writer.WritePropertyName("States");
            writer.WriteStartArray();
            for (int i = 0; i < states.Length; i++)
            {
                writer.WriteValue(states[i].ToString());
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Writes each member permission as its integer value.
        /// </summary>
        private static void WritePermissions(JsonWriter writer, EntityObject entityObject)
        {
            writer.WritePropertyName("InitialMemberPermissions");
            writer.WriteStartArray();
            foreach (var p in entityObject.InitialMemberPermissions)
            {
                writer.WriteValue(Convert.ToInt32(p));
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Writes the non-calculated properties that are readable under both the current and the
        /// initial permissions. Other properties are left out entirely, and HandleMembers skips
        /// members that are absent. Each type branch writes the form that HandleMembers parses
        /// back.
        /// </summary>
        private static void WriteProperties(JsonWriter writer, EntityObject entityObject)
        {
            foreach (ModelProperty p in entityObject.Entity.Properties.Where(p => !(p is CalculatedProperty)))
            {
                if (PermissionEvaluator.HasMemberPermission(entityObject, p.Name, PermissionType.Read) && PermissionEvaluator.HasInitialMemberPermission(entityObject, p.Name, PermissionType.Read))
                {
                    // Typed written differently by the serializer, this bit is
                    // not in sync with the specified functors in GetConversionFunctors.
                    if (p is EntityObjectCollectionProperty)
                    {
                        writer.WritePropertyName(p.Name);
                        var eoCollection = entityObject.GetMember(p.Name) as IEnumerable<EntityObject>;

                        if (eoCollection != null)
                        {
                            writer.WriteStartArray();
                            // A collection gets its own written set that holds only the owner's
                            // Guid. Items are therefore written in full even if they appeared
                            // elsewhere, and an item's relation back to the owner becomes
                            // {ObjectUuid} only.
                            var collectionWritten = new HashSet<Guid> { entityObject.ObjectUuid };
                            foreach (var e in eoCollection)
                            {
                                WriteEntityObject(e, writer, collectionWritten);
                            }
                            writer.WriteEndArray();
                        }
                        else
                        {
                            writer.WriteNull();
                        }
                    }
                    else if (p is BinaryProperty)
                    {
                        byte[] b = entityObject.GetMember(p.Name) as byte[];
                        if (b != null)
                        {
                            // Bytes become a base64 string, which HandleMembers decodes with
                            // FromBase64String.
                            string base64value = System.Convert.ToBase64String(b);
                            WriteProperty(p.Name, base64value, writer);
                        }
                        else
                        {
                            WriteProperty(p.Name, null, writer);
                        }
                    }
                    else if (p is GuidProperty)
                    {
                        var g = entityObject.GetMember(p.Name) as Guid?;
                        if (g.HasValue)
                        {
                            WriteProperty(p.Name, g.Value.ToString(), writer);
                        }
                        else
                        {
                            WriteProperty(p.Name, null, writer);
                        }
                    }
                    else if (p is NumericProperty)
                    {
                        var d = entityObject.GetMember(p.Name) as decimal?;
                        if (d.HasValue)
                        {
                            // Invariant formatting writes a value of 1234.5 as "1234.5" under any
                            // current culture; HandleMembers passes that text on unchanged.
                            WriteProperty(p.Name, d.Value.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat), writer);
                        }
                        else
                        {
                            WriteProperty(p.Name, null, writer);
                        }
                    }
                    else if (p is DateProperty)
                    {
                        // IsoDateTimeConverter writes the date as an ISO 8601 string.
                        var converter = new Newtonsoft.Json.Converters.IsoDateTimeConverter();
                        var date = entityObject.GetMember(p.Name);
                        if (date != null)
                        {
                            writer.WritePropertyName(p.Name);
                            converter.WriteJson(writer, date, null);
                        }
                        else
                        {
                            WriteProperty(p.Name, null, writer);
                        }
                    }
                    else
                    {
                        // Any other property type goes through WriteValue with its runtime value.
                        WriteProperty(p.Name, entityObject.GetMember(p.Name), writer);
                    }
                }
            }
        }

        /// <summary>
        /// For each readable relation, writes the target in full, as {ObjectUuid} when it was
        /// already written, as the stored identifier string when no target object is loaded, or as
        /// null.
        /// </summary>
        private static void WriteRelations(JsonWriter writer, EntityObject entityObject, HashSet<Guid> writtenObjects)
        {
            foreach (RelationBase r in entityObject.Entity.AllRelations)
            {
                // ContentMap[r.Name] gives the relation's slot, and that slot's model element is
                // used for the read check.
                var relationContentElement = entityObject.Entity.ContentMap.ModelElements[entityObject.Entity.ContentMap[r.Name]];
                if (PermissionEvaluator.HasMemberPermission(entityObject, r.Name, PermissionType.Read) && entityObject.HasReadPermission(relationContentElement))
                {
                    writer.WritePropertyName(r.Name);
                    var eoTarget = entityObject.GetMember(r.Name) as EntityObject;
                    if (eoTarget != null)
                    {   
                        // an already written target is only referenced by its identifier
                        if (writtenObjects != null && writtenObjects.Contains(eoTarget.ObjectUuid))
                        {
                            writer.WriteStartObject();
                            WriteProperty("ObjectUuid", eoTarget.ObjectUuid.ToString(), writer);
                            writer.WriteEndObject();
                        }
                        else
                        {
                            WriteEntityObject(eoTarget, writer, writtenObjects);
                        }
                    }
                    else
                    {
                        // files not loaded following synchronizer behaviour
                        var guid = entityObject.RelationIdentifiers[r.Name];
                        // When no target object is loaded, the identifier recorded under the
                        // relation name is written as a string, and a missing identifier is
                        // written as null.
                        if (guid.HasValue)
                        {
                            writer.WriteValue(guid.Value.ToString());
                        }
                        else
                        {
                            writer.WriteNull();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new object from keyed JSON used as a prototype; an empty {} returns null. Only
        /// the outermost object is created with Guid.Empty instead of its Guid from the JSON.
        /// </summary>
        public static EntityObject CreateEntityObjectFromPrototype(JsonReader reader, Model model, Environment environment)
        {
            // read the json object first
            JObject entityObject = JObject.Load(reader);
            if (entityObject.HasValues)
            {
                var objectCache = new Dictionary<Guid, EntityObject>();
                return CreateEntityObjectFromPrototype(entityObject, model, false, objectCache, environment);
            }
            return null;
        }

        /// <summary>
        /// Works like ReadEntityObject, but accepts only entity types from the model and takes no
        /// flags, States or permissions from the JSON. Every object created here, including
        /// collection items, shares the one objectCache, so a reference to an object that was
        /// already created resolves to it.
        /// </summary>
        private static EntityObject CreateEntityObjectFromPrototype(JObject obj, Model model, bool keepIdentity, Dictionary<Guid, EntityObject> objectCache, Environment environment)
        {
            // retrieve type of Entity
            Guid uuid = new Guid(obj["ObjectUuid"].Value<string>());

            // return if last prototype was reached
            if (obj["ModelEntityName"] == null)
            {
                EntityObject foundObject = null;
                objectCache.TryGetValue(uuid, out foundObject);
                return foundObject;
            }

            string modelEntityName = obj["ModelEntityName"].Value<string>();

            ModelEntityBase modelEntity = null;

            if (model != null && model.Entities.Contains(modelEntityName))
                modelEntity = model.Entities[modelEntityName];
            else
            {
                throw new Exception("Unknown model entity name: " + modelEntityName);
            }

            // create dictionary containing the database column names and appropriate .NET object instances
            var kvp = HandleMembers(obj, model, modelEntity, (o, m, e) => CreateEntityObjectFromPrototype(o, m, true, objectCache, environment), (o, m) => CreateEntityObjectFromPrototype(o, m, true, objectCache, environment));

            // Nested objects created by the HandleMembers call above pass keepIdentity as true and
            // keep their Guids; only the outermost call from the public overload takes the
            // Guid.Empty branch.
            EntityObject eObject = null;
            if (keepIdentity)
            {
                eObject = modelEntity.CreateEntityObject<EntityObject>(uuid, kvp, true, false, true, environment);
            }
            else
            {
                eObject = modelEntity.CreateEntityObject<EntityObject>(Guid.Empty, kvp, true, true, true, environment);
            }
            // The object is cached under whatever ObjectUuid creation gave it, which for the
            // outermost object is not the Guid from the JSON.
            objectCache.Add(eObject.ObjectUuid, eObject);
            return eObject;
        }

        /// <summary>
        /// Converts a keyed JSON object into name/value pairs for CreateEntityObject. Calculated,
        /// absent and null properties are left out. Collections become lists of objects built by
        /// handleCollectionObject, binary values are decoded from base64, and Guid properties are
        /// added only when they parse. Every other property is passed on as its string text. Each
        /// relation becomes an EntityObject, a Guid or null.
        /// </summary>
        private static List<KeyValuePair<object, object>> HandleMembers(JObject obj, Model model, ModelEntityBase modelEntity, Func<JObject, Model, Dictionary<Guid, EntityObject>, EntityObject> handleCollectionObject, Func<JObject, Model, EntityObject> handleRelationObject)
        {
            List<KeyValuePair<object, object>> kvp = new List<KeyValuePair<object, object>>();

            foreach (ModelProperty prop in modelEntity.Properties.Where(p => !(p is CalculatedProperty)))
            {
                // SelectToken treats the name as a JSON path, so a plain property name selects the
                // direct member.
                JToken jToken = obj.SelectToken(prop.Name);
                if (jToken == null || jToken.Type == JTokenType.Null)
                    continue;

                // Typed written differently by the serializer, this bit is
                // not in sync with the specified functors in GetConversionFunctors.
                if (prop is EntityObjectCollectionProperty)
                {
                    // Each collection gets a fresh cache, passed to handleCollectionObject as its
                    // third argument.
                    var cache = new Dictionary<Guid, EntityObject>();
                    var idEoList = new List<EntityObject>();

                    // Only object entries are considered, and empty objects are skipped; strings
                    // or nulls inside the array add nothing.
                    foreach (JToken o in jToken.Where(t => (t.Type == JTokenType.Object)))
                    {
                        // Check for non-empty objects
                        if (o.HasValues)
                        {
                            idEoList.Add(handleCollectionObject(o as JObject, model, cache));
                        }
                    }
                    // The list may contain nulls when a reference-only item cannot be resolved
                    // from the cache it was read with.
                    kvp.Add(new KeyValuePair<object, object>(prop.Name, idEoList));
                }
                else if (prop is BinaryProperty)
                {
                    kvp.Add(new KeyValuePair<object, object>(prop.Name, Convert.FromBase64String(jToken.Value<string>())));
                }
                else if (prop is GuidProperty)
                {
                    // A Guid text that does not parse leaves the property out, rather than
                    // failing.
                    Guid g;
                    if (Guid.TryParse(jToken.Value<string>(), out g))
                    {
                        kvp.Add(new KeyValuePair<object, object>(prop.Name, g));
                    }
                }
                else
                {
                    // Value<string> also yields text for numeric tokens; for example, a
                    // NumericProperty written as "1234.5" is passed on as "1234.5".
                    kvp.Add(new KeyValuePair<object, object>(prop.Name, jToken.Value<string>()));
                }
            }
            foreach (RelationBase relation in modelEntity.AllRelations)
            {
                JToken o = obj.SelectToken(relation.Name);
                // An absent relation adds nothing, while a JSON null falls through to the last
                // branch and adds an explicit null.
                if (o == null)
                    continue;

                // A nested object is passed to handleRelationObject; a reference-only object that
                // resolves to null is replaced by its ObjectUuid.
                if (o.Type == JTokenType.Object)
                {
                    EntityObject relObject = handleRelationObject(o as JObject, model);
                    // An object still being read (a back-reference to a parent) is kept by its identifier.
                    kvp.Add(new KeyValuePair<object, object>(relation.Name, (object)relObject ?? new Guid(o["ObjectUuid"].Value<string>())));
                }
                else if (o.Type == JTokenType.String)
                {
                    Guid g;
                    // A relation string that is not a Guid is dropped.
                    if (Guid.TryParse(o.Value<string>(), out g))
                    {
                        kvp.Add(new KeyValuePair<object, object>(relation.Name, g));
                    }
                }
                else
                {
                    kvp.Add(new KeyValuePair<object, object>(relation.Name, null));
                }
            }

            return kvp;
        }

        #region Conversion functors

        /// <summary>
        /// Returns null for a JSON null token, and otherwise converts the token with
        /// Value&lt;DateTime&gt;.
        /// </summary>
        private static DateTime? ReadDateTime(JToken dateToken)
        {
            DateTime? result = null;
            if (dateToken.Type != JTokenType.Null)
            {
                result = dateToken.Value<DateTime>();
            }
            return result;
        }

        /// <summary>
        /// Builds both functors and returns only the writer, so that schema code can ask for one
        /// side at a time.
        /// </summary>
        private static ToJson GetToJsonFunctor(ModelProperty property)
        {
            ToJson toJson;
            FromJson fromJson;

            GetConversionFunctors(property, out toJson, out fromJson);
            // use this for the schema building for the homogenous entity json serializer
            return toJson;
        }

        private static FromJson GetFromJsonFunctor(ModelProperty property)
        {
            ToJson toJson;
            FromJson fromJson;

            GetConversionFunctors(property, out toJson, out fromJson);

            return fromJson;
        }

        /// <summary>
        /// Chooses a write/read pair from the property's runtime type, testing Guid, Numeric, Date,
        /// entity object collection and binary in that order, with a pass-through pair for
        /// everything else. Each reader starts on the value's first token and ends on its last,
        /// which the homogenous reader's next Read depends on.
        /// </summary>
        private static void GetConversionFunctors(ModelProperty property, out ToJson toJson, out FromJson fromJson)
        {
            if (property is GuidProperty)
            {
                // A Guid is written as its string form, and a null value as JSON null.
                toJson = (o, writer) => {
                            if (o != null)                             
                            {                                
                                writer.WriteValue(o.ToString());                                
                            }
                            else
                            {
                                writer.WriteNull();
                            }
                        };
                // The reader expects a string token; a null token has a null Value and yields
                // null.
                fromJson = (reader, model, additionalTypes, alreadyRead) => {
                    if (reader.Value == null) 
                        return null;
                    else
                        return Guid.Parse((string)reader.Value);
                };
            }
            else if (property is NumericProperty)
            {
                toJson = (o, writer) => {
                    if (o != null)
                    {
                        // Decimals are written as invariant-culture strings, so the reader gets a
                        // string token and Decimal.Parse with the same culture restores the value;
                        // for example, 0.1m is written as "0.1".
                        writer.WriteValue(Convert.ToDecimal(o).ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
                    }
                    else
                    {
                        writer.WriteNull();
                    }
                };
                fromJson = (reader, model, additionalTypes, alreadyRead) =>
                {
                    // A null token gives null; any other value must be a string token, because of
                    // the cast.
                    if (reader.Value == null)
                        return null;
                    else
                        return Decimal.Parse((string)reader.Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                };
            }
            else if (property is DateProperty)
            {
                toJson = (o, writer) => {
                        if (o != null)
                        {
                            // The date is written through IsoDateTimeConverter, in the same form
                            // the keyed writer uses.
                            var converter = new Newtonsoft.Json.Converters.IsoDateTimeConverter();
                            converter.WriteJson(writer, o, null);
                        }
                        else
                        {
                            writer.WriteNull();
                        }
                    };
                fromJson = (reader, model, additionalTypes, alreadyRead) => {
                        if (reader.Value != null)
                        {
                            var converter = new Newtonsoft.Json.Converters.IsoDateTimeConverter();
                            // The converter reads the date from the current token and leaves the
                            // reader on it.
                            return converter.ReadJson(reader, typeof(DateTime), null, null);
                        }
                        else
                            return null;
                    };
            }
            else if (property is EntityObjectCollectionProperty)
            {
                // Nests a complete homogenous array with its own schema and a fresh written set,
                // so the items are written independently of the Guids already written in the
                // enclosing stream.
                toJson = (o, writer) => {
                    if (o != null)
                    {
                        IEnumerable<EntityObject> entityObjects = o as IEnumerable<EntityObject>;
                        if (entityObjects != null)
                        {
                            WriteHomogenousEntityObjectArray(entityObjects, writer, new HashSet<Guid>());
                        }
                    }
                    else
                    {
                        writer.WriteNull(); // let's not load null relations
                    }
                };

                // The reader is on the nested wrapper's StartObject, or on Null for a null
                // collection; ReadHomogenousEntityObjectArray then consumes up to the wrapper's
                // EndObject.
                fromJson = (reader, model, additionalTypes, environment) => {

                    if (reader.TokenType == JsonToken.Null)
                    {
                        return null;
                    }
                    // don't initialize lazily, since we need the schema for HEOs!
                    return ReadHomogenousEntityObjectArray(reader, model, additionalTypes, environment);
                };
            }
            else if (property is BinaryProperty)
            {
                toJson = (o, writer) =>
                {
                    if (o != null)
                    {
                        var image = o as byte[];
                        if (image != null)
                        {
                            // Bytes are written as a base64 string, and any other non-null value
                            // is rejected.
                            var str = System.Convert.ToBase64String(image);
                            writer.WriteValue(str);
                        }
                        else
                        {
                            throw new Exception("expected byte array for base64 encoding.");
                        }
                    }
                    else
                    {
                        writer.WriteNull();
                    }
                };
                fromJson = (reader, model, additionalTypes, alreadyRead) => {
                    // A non-string token, including null, yields null instead of bytes.
                    string str = reader.Value as string;
                    if (str != null)
                    {
                        return System.Convert.FromBase64String(str);
                    }
                    else
                    {
                        return null;
                    }
                };                
            }
            else
            {
                // WriteValue(object) picks the token from the runtime type, and the reader returns
                // Json.NET's boxed value as it is; for example, integers come back as long and
                // floating-point numbers as double.
                toJson = (o, writer) => {
                    writer.WriteValue(o);
                };
                fromJson = (reader, model, additionalTypes, alreadyRead) => {
                    return reader.Value;
                };
            }
        }
        #endregion

        /// <summary>
        /// Builds the schema tree for writing from the model: the non-calculated properties with
        /// their ContentMap index and functors, and one target per relation, namely the relation's
        /// Target entity. Schemas are memoised by ElementGuid, and each one is registered before
        /// its relations are built, so a relation back to an entity that is still being built gets
        /// the same instance and the recursion ends.
        /// </summary>
        private static JsonSchemaModelEntity BuildSchema(ModelEntityBase modelEntity, Dictionary<Guid, JsonSchemaModelEntity> visitedModelEntities)
        {
            if (visitedModelEntities.ContainsKey(modelEntity.ElementGuid))
            {
                return visitedModelEntities[modelEntity.ElementGuid];
            }

            // The properties keep the model's enumeration order, which becomes the positional
            // order of their values in every element.
            var properties = modelEntity.Properties
                .Where(p => !(p is CalculatedProperty))
                .Select(p => new JsonSchemaProperty(p.Name, modelEntity.ContentMap[p.Name], GetToJsonFunctor(modelEntity.Properties[p.Name]), GetFromJsonFunctor(modelEntity.Properties[p.Name])))
                .ToArray();

            var schema = new JsonSchemaModelEntity(modelEntity.Name, modelEntity);
            // register before descending into the relations so that cycles terminate
            visitedModelEntities.Add(modelEntity.ElementGuid, schema);

            // Each relation gets exactly one target schema, so the type index written before a
            // nested element is 0 whenever the target's entity name matches that schema.
            var relations = modelEntity.AllRelations
                .Select(r => new JsonSchemaRelation(r.Name, modelEntity.ContentMap[r.Name], new JsonSchemaModelEntity[] { BuildSchema(r.Target, visitedModelEntities) }))
                .ToArray();

            schema.Properties = properties;
            schema.Relations = relations;
            return schema;
        }
    }
}
