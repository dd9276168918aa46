/*
 * Converts an action request to and from JSON with a Newtonsoft reader and writer, property by
 * property. Read walks tokens until the object's closing brace, sets fields by property name, and
 * hands the two entity-list properties to JsonEntityObjectList.Read along with the model and
 * environment. Write emits the same property names, so its output reads back through Read. Guids
 * travel as strings, and the Uuid array travels as one string that holds a serialized JSON array.
 */
using System;

namespace DaldaVia.Data.JsonConverters
{
    using Newtonsoft.Json;

    using DaldaVia.Data.DataModel;

    public class JsonActionRequest
    {
        /// <summary>
        /// Gets or sets the name of the service action to perform.
        /// It is the value of the <see cref="DataModel.ServiceAction.Uuid" /> attribute.
        /// </summary>
        /// <value>
        /// The name of the service action.
        /// </value>
        public Guid ActionId { get; set; }

        /// <summary>
        /// Gets or sets the input set.
        /// </summary>
        /// <value>
        /// A JSON serialized <see cref="JsonEntityObjectList" />.
        /// </value>
        public JsonEntityObjectList InputSet { get; set; }

        public Guid[] InputSetUuids { get; set; }

        /// <summary>
        /// Gets or sets the action parameter.
        /// </summary>
        /// <value>
        /// A JSON serialized <see cref="JsonEntityObjectList" />.
        /// </value>
        public JsonEntityObjectList Parameter { get; set; }

        public bool FetchModifications { get; set; }

        /// <summary>
        /// Gets or sets the id of the entity type.
        /// </summary>
        public Guid EntityTypeId { get; set; }

        /// <summary>
        /// Property order in the input doesn't matter, and unknown names fall through the inner
        /// switch. The loop ends at the first EndObject it sees, so the nested readers for InputSet
        /// and Parameter must leave the reader past their own closing token, or this loop would
        /// stop early.
        /// </summary>
        public static JsonActionRequest Read(JsonReader reader, Model model, Environment environment)
        {
            bool endOfObjectReached = false;
            JsonActionRequest actionRequest = new JsonActionRequest();

            while (!endOfObjectReached)
            {
                endOfObjectReached = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "ActionId":
                                reader.Read();
                                // new Guid throws FormatException for text that isn't a Guid, and
                                // a null token value throws from ToString.
                                actionRequest.ActionId = new Guid(reader.Value.ToString());
                                break;
                            case "EntityTypeId":
                                reader.Read();
                                actionRequest.EntityTypeId = new Guid(reader.Value.ToString());
                                break;
                            case "InputSet":
                                // No Read is done first, so the list reader receives the reader
                                // still positioned on the property name.
                                actionRequest.InputSet = JsonEntityObjectList.Read(reader, model, environment);
                                break;
                            case "InputSetUuids":
                                reader.Read();
                                // The value is a JSON string that contains an array, so it is
                                // parsed a second time. For example, a string holding a bracketed
                                // list of two quoted Guids yields a two-element array.
                                actionRequest.InputSetUuids = JsonConvert.DeserializeObject<Guid[]>(reader.Value.ToString());
                                break;
                            case "Parameter":
                                actionRequest.Parameter = JsonEntityObjectList.Read(reader, model, environment);
                                break;
                            case "FetchModifications":
                                reader.Read();
                                // This is an unboxing cast, so a token that isn't a JSON boolean
                                // throws InvalidCastException.
                                actionRequest.FetchModifications = (bool)reader.Value;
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

            return actionRequest;
        }

        /// <summary>
        /// ActionId, EntityTypeId and FetchModifications are always written. The three
        /// reference-typed members are omitted when null, so Read leaves them null on the receiving
        /// side.
        /// </summary>
        public static void Write(JsonWriter writer, Model model, JsonActionRequest actionRequest)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("ActionId");
            writer.WriteValue(actionRequest.ActionId.ToString());

            writer.WritePropertyName("EntityTypeId");
            writer.WriteValue(actionRequest.EntityTypeId.ToString());

            if (actionRequest.InputSet != null)
            {
                writer.WritePropertyName("InputSet");
                JsonEntityObjectList.Write(writer, model, actionRequest.InputSet);
            }

            if (actionRequest.InputSetUuids != null)
            {
                writer.WritePropertyName("InputSetUuids");
                // Serializing to a string first matches the double decoding in Read, which reads a
                // single string value here; an array written directly would give Read a StartArray
                // token with no value to parse.
                writer.WriteValue(JsonConvert.SerializeObject(actionRequest.InputSetUuids));
            }

            if (actionRequest.Parameter != null)
            {
                writer.WritePropertyName("Parameter");
                JsonEntityObjectList.Write(writer, model, actionRequest.Parameter);
            }

            writer.WritePropertyName("FetchModifications");
            writer.WriteValue(actionRequest.FetchModifications);

            writer.WriteEndObject();
        }
    }
}
