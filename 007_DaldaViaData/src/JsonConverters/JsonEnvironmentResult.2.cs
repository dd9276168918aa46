/*
 * Carries the environment across JSON: the current user, global settings and named sets, or an
 * error in their place. ReadEnvironmentResult walks the object's tokens and reads the two single
 * entity objects through EntityObjectJsonConverter, the named-set array through ReadNamedSets, and
 * an Exception property through JsonErrorMessage. It raises any error that has a message as
 * JsonDeserializationException instead of returning it. Write produces the matching shape: either
 * only an Exception property, or CurrentUser, an optional GlobalSettings and a NamedSets array of
 * Name/EntityObjects objects. Both directions need the same Model, because named-set definitions
 * and anonymous entity types are resolved against it.
 */
using System;

namespace DaldaVia.Data.JsonConverters
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Newtonsoft.Json;

    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Container class for JSON serialization and deserilaization of an Environment.
    /// </summary>
    public class JsonEnvironmentResult
    {
        /// <summary>
        /// Gets or sets the current user.
        /// </summary>
        public EntityObject CurrentUser { get; set; }

        /// <summary>
        /// Gets or sets the global settings.
        /// </summary>
        public EntityObject GlobalSettings { get; set; }

        /// <summary>
        /// Gets or sets the named sets.
        /// </summary>
        public IDictionary<string, NamedSet> NamedSets { get; set; }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        public JsonErrorMessage Error { get; set; }

        public static JsonEnvironmentResult ReadEnvironmentResult(JsonReader reader, Model model, Environment environment)
        {
            bool endOfObjectReached = false;
            JsonEnvironmentResult result = new JsonEnvironmentResult();
            while (!endOfObjectReached)
            {
                // Input that ends before the closing EndObject stops the read with an exception.
                if (!reader.Read())
                {
                    throw new JsonSerializationException("Unexpected end of JSON input while reading the environment.");
                }
                
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "CurrentUser":
                                reader.Read();
                                // Each entity object gets fresh anonymous-type and processed-value
                                // dictionaries, so nothing recorded while reading CurrentUser is
                                // shared with GlobalSettings.
                                var anonymousTypes = new Dictionary<string, ModelEntityBase>();
                                var processedValues = new Dictionary<Guid, EntityObject>();
                                result.CurrentUser = EntityObjectJsonConverter.ReadEntityObject(reader, anonymousTypes, model, environment, processedValues);
                                break;
                            case "GlobalSettings":
                                reader.Read();
                                var anonymousTypesX = new Dictionary<string, ModelEntityBase>();
                                var processedValuesX = new Dictionary<Guid, EntityObject>();
                                result.GlobalSettings = EntityObjectJsonConverter.ReadEntityObject(reader, anonymousTypesX, model, environment, processedValuesX);
                                break;
                            case "NamedSets":
                                // The reader is still on the property name, so ReadNamedSets
                                // itself reads the StartArray token, which has no case there and
                                // is skipped.
                                result.NamedSets = ReadNamedSets(reader, model, environment);
                                break;
                            case "Exception":
                                // JsonErrorMessage.Read throws JsonDeserializationException as
                                // soon as the parsed message is non-empty, so an error payload
                                // with a message ends the read at this point.
                                result.Error = JsonErrorMessage.Read(reader);
                                break;
                        }

                        break;
                    case JsonToken.EndObject:
                        endOfObjectReached = true;
                        break;
                    default:
                        break;
                }
            }
            
            // throw exception when contained in json object
            if (result.Error != null && !string.IsNullOrEmpty(result.Error.Message))
            {
                // string.Format with "{0}" turns a null StackTrace into an empty string rather
                // than passing null, and no inner exception is attached.
                throw new JsonDeserializationException(string.Format("{0}", result.Error.Message), null, string.Format("{0}", result.Error.StackTrace), result.Error.ExceptionType);
            }

            return result;
        }

        /// <summary>
        /// Read a JSON array with named sets from the given JsonReader.
        /// </summary>
        /// <param name="reader">The <see cref="JsonReader"/> to read from.</param>
        /// <param name="model">The <see cref="Model"/>.</param>
        /// <param name="environment">The <see cref="Environment"/>.</param>
        /// <returns>A Dictionary of <see cref="NamedSet"/>s.</returns>
        public static Dictionary<string, NamedSet> ReadNamedSets(JsonReader reader, Model model, Environment environment)
        {
            // Name must come before EntityObjects in each set object, because setName carries over
            // between properties; EntityObjects seen first would be stored under the empty name or
            // the previous set's name. The loop ends at the first EndArray, and each set's
            // EndObject has no case and is skipped.
            var endOfArrayReached = false;
            var namedSets = new Dictionary<string, NamedSet>();
            var setName = string.Empty;

            while (!endOfArrayReached)
            {
                if (!reader.Read())
                {
                    throw new JsonSerializationException("Unexpected end of JSON input while reading named sets.");
                }
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "Name":
                                reader.Read();
                                setName = reader.Value as string;
                                break;
                            case "EntityObjects":
                                var eoCollection = JsonEntityObjectList.Read(reader, model, environment);
                                // Dictionary.Add throws ArgumentException when two sets share a
                                // name. The set definition is looked up in the model under that
                                // same name.
                                namedSets.Add(setName, NamedSet.Create(
                                        model.NamedSetDefinitions[setName],
                                        eoCollection.Items.ToList()));
                                break;
                        }   
                        break;

                    case JsonToken.EndArray:
                        endOfArrayReached = true;
                        break;
                }
            }

            return namedSets;
        }

        /// <summary>
        /// A null result writes nothing, not even an empty object, so a caller that has already
        /// written a property name must not pass null.
        /// </summary>
        public static void Write(JsonWriter writer, JsonEnvironmentResult environmentResult, Model model)
        {
            if (environmentResult != null)
            {
                writer.WriteStartObject();

                // An error replaces the whole payload: when Error is set, CurrentUser,
                // GlobalSettings and NamedSets are not written.
                if (environmentResult.Error != null)
                {
                    writer.WritePropertyName("Exception");
                    JsonErrorMessage.Write(writer, environmentResult.Error);
                }
                else
                {
                    // write the current user
                    writer.WritePropertyName("CurrentUser");
                    EntityObjectJsonConverter.WriteEntityObject(environmentResult.CurrentUser, writer, new HashSet<Guid>());

                    // write the global settings
                    if (environmentResult.GlobalSettings != null)
                    {
                        writer.WritePropertyName("GlobalSettings");
                        EntityObjectJsonConverter.WriteEntityObject(environmentResult.GlobalSettings, writer, new HashSet<Guid>());
                    }

                    // write the named sets
                    writer.WritePropertyName("NamedSets");
                    writer.WriteStartArray();
                    // NamedSets is enumerated without a null check, so it must be set whenever
                    // Error is null.
                    foreach (KeyValuePair<string, NamedSet> namedSetTuple in environmentResult.NamedSets)
                    {
                        writer.WriteStartObject();

                        writer.WritePropertyName("Name");
                        writer.WriteValue(namedSetTuple.Key);

                        List<ModelEntityBase> anonTypes = new List<ModelEntityBase>();
                        // Only the first object decides: if its entity isn't among model.Entities,
                        // that entity becomes the single anonymous type. For example, an empty set
                        // gives an empty list, and a set whose first object's entity is outside
                        // the model gives a one-element list.
                        EntityObject temp = namedSetTuple.Value.FirstOrDefault();
                        if (temp != null && !model.Entities.Contains(temp.Entity))
                        {
                            anonTypes.Add(temp.Entity);
                        }

                        writer.WritePropertyName("EntityObjects");
                        JsonEntityObjectList.Write(
                            writer,
                            model,
                            new JsonEntityObjectList() { AnonynmousTypes = anonTypes, Items = namedSetTuple.Value.ToArray() });
                        
                        writer.WriteEndObject();
                    }

                    writer.WriteEndArray();
                }
                
                writer.WriteEndObject();
            }
        }
    }
}
