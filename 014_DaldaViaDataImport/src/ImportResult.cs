using Newtonsoft.Json;
using System.Collections.Generic;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.JsonConverters;

namespace DaldaVia.Data.Import
{
    /// <summary>
    /// Contains generic information about status after an import run in the sense of what was created and what was updated.
    /// </summary>
    public class ImportResult
    {
        public ImportResult(Dictionary<string, long> createdCounts, Dictionary<string, long> updatedCounts, IEnumerable<ImportMessage> messages, bool commited)
        {
            this.CreatedCounts = createdCounts;
            this.UpdatedCounts = updatedCounts;
            this.Messages = messages;
            this.Committed = commited;
        }

        /// <summary>
        /// Counts how many new objects per worksheet were created during import (mapped by entity name).
        /// </summary>
        public Dictionary<string, long> CreatedCounts { get; private set; }

        /// <summary>
        /// Counts how many new objects per worksheet were updated during import (mapped by entity name).
        /// </summary>
        public Dictionary<string, long> UpdatedCounts { get; private set; }

        /// <summary>
        /// Contains list of import messages from import run.
        /// </summary>
        public IEnumerable<ImportMessage> Messages { get; private set; }

        /// <summary>
        /// Whether the import was committed to the database or whether this was just a dry run.
        /// </summary>
        public bool Committed { get; private set; }

        /// <summary>
        /// Serializes an <see cref="ImportResult"/> object to a JSON string.
        /// </summary>
        /// <param name="writer">JSON writer to write to.</param>
        /// <param name="importResult">Import result to be serialized.</param>
        public static void ToJSON(JsonWriter writer, ImportResult importResult)
        {
            if (importResult != null)
            {
                writer.WriteStartObject();

                if (importResult.CreatedCounts != null)
                {
                    writer.WritePropertyName("CreatedCounts");
                    writer.WriteStartObject();
                    foreach (var x in importResult.CreatedCounts)
                    {
                        writer.WritePropertyName(x.Key);
                        writer.WriteValue(x.Value);
                    }
                    writer.WriteEndObject();
                }

                if (importResult.UpdatedCounts != null)
                {
                    writer.WritePropertyName("UpdatedCounts");
                    writer.WriteStartObject();
                    foreach (var x in importResult.UpdatedCounts)
                    {
                        writer.WritePropertyName(x.Key);
                        writer.WriteValue(x.Value);
                    }
                    writer.WriteEndObject();
                }

                if (importResult.Messages != null)
                {
                    writer.WritePropertyName("Messages");
                    writer.WriteStartArray();
                    foreach (var x in importResult.Messages)
                    {
                        ImportMessage.Write(writer, x);
                    }
                    writer.WriteEndArray();
                }

                writer.WritePropertyName("Committed");
                writer.WriteValue(importResult.Committed);

                writer.WriteEndObject();
            }
        }

        /// <summary>
        /// Deserializes an <see cref="ImportResult"/> object from a JSON string.
        /// </summary>
        /// <param name="reader">JSON reader to read from.</param>
        /// <param name="model">Data model object to use while deserialization.</param>
        /// <returns>An import result deserialized from a JSON string.</returns>
        public static ImportResult FromJSON(JsonReader reader, Model model)
        {
            var endObject = false;

            Dictionary<string, long> createdCounts = null;
            Dictionary<string, long> updatedCounts = null;
            IEnumerable<ImportMessage> messages = null;
            var committed = false;

            while (!endObject)
            {
                endObject = !reader.Read();
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "CreatedCounts":
                            case "Counts": // old version compat
                                reader.Read();
                                createdCounts = ReadCounts(reader);
                                break;
                            case "UpdatedCounts":
                                reader.Read();
                                updatedCounts = ReadCounts(reader);
                                break;
                            case "Messages":
                                reader.Read();
                                messages = ReadImportMessages(reader);
                                break;
                            case "Committed":
                                reader.Read();
                                committed = (bool)reader.Value;
                                break;
                        }
                        break;
                    case JsonToken.EndObject:
                        endObject = true;
                        break;
                }
            }

            return new ImportResult(createdCounts, updatedCounts, messages, committed);
        }

        /// <summary>
        /// Deserializes a counts object from a JSON string.
        /// </summary>
        /// <param name="reader">JSON reader to read from.</param>
        /// <returns>Counts deserialized (mapped probably by worksheet names for created or updated).</returns>
        private static Dictionary<string, long> ReadCounts(JsonReader reader)
        {
            var r = new Dictionary<string, long>();
            var endObject = false;

            while (!endObject)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        var key = (string)reader.Value;
                        reader.Read();
                        var v = (long)reader.Value;
                        r.Add(key, v);
                        break;
                    case JsonToken.EndObject:
                        endObject = true;
                        break;
                }
                if (!endObject)
                    reader.Read();
            }
            return r;
        }

        /// <summary>
        /// Deserializes an import received messages from a JSON string.
        /// </summary>
        /// <param name="reader">JSON reader to read from.</param>
        /// <returns>Import messages that were deserialized.</returns>
        private static IEnumerable<ImportMessage> ReadImportMessages(JsonReader reader)
        {
            var r = new List<ImportMessage>();

            while (reader.TokenType == JsonToken.StartArray)
            {
                var message = ImportMessage.Read(reader);
                if (message == null)
                    break;
                r.Add(message);
                reader.Read();
            }

            return r;
        }

        /// <summary>
        /// Dictionary of entity types mapped to a collection of entity objects of their respective type.
        /// Used as generic serialization/deserialization structure to ensure correct typing of objects.
        /// </summary>
        /// <param name="reader">JSON reader to read from.</param>
        /// <param name="model">Data model to use while deserialization.</param>
        /// <returns>A deserialized dictionary of entity types mapped to their entity objects.</returns>
        private static Dictionary<string, IEnumerable<EntityObject>> ReadEntityObjectDictionary(JsonReader reader, Model model)
        {
            var r = new Dictionary<string, IEnumerable<EntityObject>>();

            var endObject = false;
            var entityType = string.Empty;
            IEnumerable<EntityObject> entityObjects = null;

            while (!endObject)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch ((string)reader.Value)
                        {
                            case "EntityType":
                                reader.Read();
                                entityType = (string)reader.Value;
                                break;
                            case "Objects":
                                entityObjects = EntityObjectJsonConverter.ReadHomogenousEntityObjectArray(reader, model, null, null);
                                reader.Read();
                                break;
                        }
                        break;
                    case JsonToken.EndObject:
                        r.Add(entityType, entityObjects);
                        entityType = null;
                        entityObjects = null;
                        break;
                    case JsonToken.EndArray:
                        endObject = true;
                        break;
                    case JsonToken.StartObject:
                    case JsonToken.StartArray:
                    case JsonToken.StartConstructor:
                        break;
                }

                if (!endObject) endObject = !reader.Read();
            }
            return r;
        }
    }
}
