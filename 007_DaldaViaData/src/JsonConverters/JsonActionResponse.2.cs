/*
 * Reads and writes the result of a service action: an output string, the entity objects the action
 * changed, and an error record. Read sets fields by property name until the closing brace, passing
 * the modified objects to JsonEntityObjectList and the error to JsonErrorMessage. JsonErrorMessage
 * throws when the error has a message, so a failed action surfaces as an exception rather than as
 * a returned object. Write omits empty output and an empty modified set.
 */
namespace DaldaVia.Data.JsonConverters
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using DaldaVia.Data.DataModel;
    using System.Diagnostics.CodeAnalysis;

    public class JsonActionResponse
    {
        /// <summary>
        /// Error starts as an empty message, so Write emits an Error object with null fields unless
        /// a caller sets Error to null.
        /// </summary>
        public JsonActionResponse()
        {
            this.Error = new JsonErrorMessage();
        }

        public string Output { get; set; }

        public IEnumerable<EntityObject> ModifiedInputSet { get; set; }

        public JsonErrorMessage Error { get; set; }
        
        public static JsonActionResponse Read(JsonReader reader, Model model, Environment environment)
        {
            bool endOfObjectReached = false;
            JsonActionResponse actionResponse = new JsonActionResponse();

            while (!endOfObjectReached)
            {
                endOfObjectReached = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "Output":
                                reader.Read();
                                actionResponse.Output = reader.Value.ToString();
                                break;
                            case "ModifiedInputSet":
                                reader.Read();
                                // Here the reader is moved onto the value token before delegating,
                                // and only the Items of the parsed list are kept.
                                actionResponse.ModifiedInputSet = JsonEntityObjectList.Read(reader, model, environment).Items;
                                break;
                            case "Error":
                                actionResponse.Error = JsonErrorMessage.Read(reader);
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

            return actionResponse;
        }

        public static void Write(JsonWriter writer, Model model, JsonActionResponse actionResponse, IEnumerable<ModelEntityBase> anonTypes)
        {
            writer.WriteStartObject();

            if (!string.IsNullOrEmpty(actionResponse.Output))
            {
               writer.WritePropertyName("Output");
               writer.WriteValue(actionResponse.Output);
            }

            if (actionResponse.ModifiedInputSet != null && !actionResponse.ModifiedInputSet.IsEmpty())
            {
                writer.WritePropertyName("ModifiedInputSet");
                // The anonTypes argument is used only here, passed to the list writer together
                // with the items, so it has no effect when nothing was modified.
                JsonEntityObjectList.Write(writer, model, new JsonEntityObjectList() { Items = actionResponse.ModifiedInputSet, AnonynmousTypes = anonTypes });
            }

            if (actionResponse.Error != null)
            {
                writer.WritePropertyName("Error");
                JsonErrorMessage.Write(writer, actionResponse.Error);
            }

            writer.WriteEndObject();
        }
    }
}
