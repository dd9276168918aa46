/*
 * Transfers the signed-in user's environment: the current user entity, optional global settings, a
 * map of named sets keyed by name, and error details. Write emits either an Exception object alone
 * or the full data. Named sets go out as an array of Name/EntityObjects pairs.
 * ReadEnvironmentResult rebuilds the objects and turns a reported error into a
 * JsonDeserializationException. Named sets are rebuilt against model.NamedSetDefinitions, so
 * reader and writer need a model that defines every set name sent.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.JsonConverters;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// This Class has the job of serializing the Environment object, which is composed of CurrentUser(EntityObject), NamedSets.
    /// </summary>
    public class JsonEnvironmentResult
    {
        /// <summary>
        /// Gets or sets the current user.
        /// </summary>
        /// <value>The current user.</value>
        public EntityObject CurrentUser { get; set; }

        /// <summary>
        /// Gets or sets the GlobalSettings.
        /// </summary>
        /// <value>The global settings.</value>
        public EntityObject GlobalSettings { get; set; }

        /// <summary>
        /// Gets or sets the named sets.
        /// </summary>
        /// <value>The named sets.</value>
        public IDictionary<string, NamedSet> NamedSets { get; set; }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>The error.</value>
        public JsonErrorMessage Error { get; set; }

        /// <summary>
        /// Reads from jsonreader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="model">The model.</param>
        /// <param name="environment">The environment.</param>
        /// <returns>JsonEnvironmentResult.</returns>
        /// <exception cref="JsonDeserializationException"></exception>
        public static JsonEnvironmentResult ReadEnvironmentResult(JsonReader reader, Model model, Environment environment)
        {
            var abort = false;
            var result = new JsonEnvironmentResult();
            while (!abort)
            {
                // The loop ends at the first EndObject it sees; nested objects are consumed by the
                // readers called below.
                if (!reader.Read())
                {
                    throw new JsonReaderException("Unexpected end of environment data.");
                }

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        var propName = reader.Value as string;
                        switch (propName)
                        {
                            case "CurrentUser":
                                // Moves onto the user object's start token before handing over to
                                // the entity reader.
                                reader.Read();
                                // Each entity object is read with its own empty id and UUID maps,
                                // so nothing resolved while reading the user is shared with the
                                // global settings.
                                var idMap = new Dictionary<string, ModelEntityBase>();
                                var uuidMap = new Dictionary<System.Guid, EntityObject>();
                                result.CurrentUser = EntityObjectJsonConverter.ReadEntityObject(reader, idMap, model, environment, uuidMap);
                                break;
                            case "GlobalSettings":
                                reader.Read();
                                var idMap2 = new Dictionary<string, ModelEntityBase>();
                                var uuidMap2 = new Dictionary<System.Guid, EntityObject>();
                                result.GlobalSettings = EntityObjectJsonConverter.ReadEntityObject(reader, idMap2, model, environment, uuidMap2);
                                break;
                            case "NamedSets":
                                // No value Read comes first: ReadNamedSets starts on the property
                                // name and skips the array and object start tokens.
                                result.NamedSets = ReadNamedSets(reader, model, environment);
                                break;
                            case "Exception":
                                // Throws JsonDeserializationException itself when the error has a
                                // message.
                                result.Error = JsonErrorMessage.Read(reader);
                                break;
                        }

                        break;
                    case JsonToken.EndObject:
                        abort = true;
                        break;
                }
            }

            // Raises the server-side error on this side with its message, stack trace text and
            // exception type; the inner exception is null.
            if (result.Error != null && !string.IsNullOrEmpty(result.Error.Message))
            {
                throw new JsonDeserializationException(string.Format("{0}", result.Error.Message), null, string.Format("{0}", result.Error.StackTrace), result.Error.ExceptionType);
            }

            return result;
        }

        /// <summary>
        /// Reads the named sets.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="model">The model.</param>
        /// <param name="environment">The environment.</param>
        /// <returns>Dictionary&lt;System.String, NamedSet&gt;.</returns>
        public static Dictionary<string, NamedSet> ReadNamedSets(JsonReader reader, Model model, Environment environment)
        {
            var abort = false;
            var result = new Dictionary<string, NamedSet>();
            // Holds the most recent Name so that the EntityObjects after it can be filed under it.
            // Name must therefore come first in each element, which is the order Write uses.
            string namedSetName = string.Empty;
            while (!abort)
            {
                if (!reader.Read())
                {
                    throw new JsonReaderException("Unexpected end of named sets data.");
                }

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        var propName = reader.Value as string;
                        switch (propName)
                        {
                            case "Name":
                                reader.Read();
                                namedSetName = reader.Value as string;
                                break;
                            case "EntityObjects":
                                JsonEntityObjectList entityObjectList = JsonEntityObjectList.Read(reader, model, environment);
                                // The definition is looked up by the set name, and Add throws
                                // ArgumentException when the same name appears twice.
                                result.Add(namedSetName, NamedSet.Create(model.NamedSetDefinitions[namedSetName],
                                    entityObjectList.Items.ToList()));
                                break;
                        }

                        break;
                    // Each element's own EndObject is ignored; only the end of the whole array
                    // stops the loop.
                    case JsonToken.EndArray:
                        abort = true;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="environmentResult">The environment result.</param>
        /// <param name="model">The model.</param>
        public static void Write(JsonWriter writer, JsonEnvironmentResult environmentResult, Model model)
        {
            // A null result writes nothing at all.
            if (environmentResult != null)
            {
                writer.WriteStartObject();

                // An error replaces all other data: CurrentUser, GlobalSettings and NamedSets are
                // not written when Error is set.
                if (environmentResult.Error != null)
                {
                    writer.WritePropertyName("Exception");
                    JsonErrorMessage.Write(writer, environmentResult.Error);
                }
                else
                {
                    writer.WritePropertyName("CurrentUser");
                    // CurrentUser is written unconditionally, unlike GlobalSettings, which is left
                    // out when null.
                    EntityObjectJsonConverter.WriteEntityObject(environmentResult.CurrentUser, writer, new HashSet<System.Guid>());
                    if (environmentResult.GlobalSettings != null)
                    {
                        writer.WritePropertyName("GlobalSettings");
                        EntityObjectJsonConverter.WriteEntityObject(environmentResult.GlobalSettings, writer, new HashSet<System.Guid>());
                    }

                    writer.WritePropertyName("NamedSets");
                    writer.WriteStartArray();
                    // NamedSets must be non-null here, since enumerating null throws.
                    foreach (KeyValuePair<string, NamedSet> ns in environmentResult.NamedSets)
                    {
                        writer.WriteStartObject();

                        writer.WritePropertyName("Name");
                        writer.WriteValue(ns.Key);

                        List<ModelEntityBase> anonTypes = new List<ModelEntityBase>();
                        // Only the first object is checked, so the whole set is treated as sharing
                        // that object's entity type; an empty set sends no anonymous types.
                        var entityObject = ns.Value.FirstOrDefault();
                        if ((entityObject != null) && (!model.Entities.Contains(entityObject.Entity)))
                        {
                            anonTypes.Add(entityObject.Entity);
                        }

                        writer.WritePropertyName("EntityObjects");
                        // Copies the set into an array for the list writer, paired with the
                        // anonymous type found above.
                        JsonEntityObjectList.Write(writer, model, new JsonEntityObjectList { AnonynmousTypes = anonTypes, Items = ns.Value.ToArray() });
                        writer.WriteEndObject();
                    }

                    writer.WriteEndArray();
                }

                writer.WriteEndObject();
            }
        }
    }
}
