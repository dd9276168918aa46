/*
 * Carries the outcome of an action run: text output, the input entities as changed by the script,
 * and error details. Write adds Output and ModifiedInputSet only when they hold something. The
 * response does not keep the anonymous entity types, so the caller supplies them to Write. Read
 * gets the list back through JsonEntityObjectList and keeps only the items. A non-empty error
 * message in the stream makes JsonErrorMessage.Read throw, so a returned response never carries an
 * error message from the wire.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Container class for serializing action response data.
    /// </summary>
    public class JsonActionResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JsonActionResponse"/> class.
        /// </summary>
        public JsonActionResponse()
        {
            // Starting with an empty error keeps Error non-null by default, so Write emits an
            // Error object even for a successful run.
            this.Error = new JsonErrorMessage();
        }

        /// <summary>
        /// Gets or sets the output.
        /// </summary>
        /// <value>The output.</value>
        public string Output { get; set; }

        /// <summary>
        /// Gets or sets the modified input set.
        /// </summary>
        /// <value>The modified input set.</value>
        public IEnumerable<EntityObject> ModifiedInputSet { get; set; }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>The error.</value>
        public JsonErrorMessage Error { get; set; }

        /// <summary>
        /// Reads from jsonreader.
        /// </summary>
        /// <param name="reader">The JSON reader with an action response.</param>
        /// <param name="model">The domain model.</param>
        /// <param name="environment">The environment.</param>
        /// <returns>The action response container.</returns>
        public static JsonActionResponse Read(JsonReader reader, Model model, Environment environment)
        {
            var abort = false;
            var actionResponse = new JsonActionResponse();
            while (!abort)
            {
                abort = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "Output":
                                reader.Read();
                                // A JSON null value makes this line throw, since Value is then
                                // null.
                                actionResponse.Output = reader.Value.ToString();
                                break;
                            case "ModifiedInputSet":
                                // Moves onto the list's opening brace; JsonEntityObjectList.Read
                                // ignores that token and goes on with the list's properties.
                                reader.Read();
                                actionResponse.ModifiedInputSet =
                                    JsonEntityObjectList.Read(reader, model, environment).Items;
                                break;
                            case "Error":
                                // Throws JsonDeserializationException when the error carries a
                                // message.
                                actionResponse.Error = JsonErrorMessage.Read(reader);
                                break;
                        }

                        break;
                    case JsonToken.EndObject:
                        abort = true;
                        break;
                }
            }

            return actionResponse;
        }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="model">The model.</param>
        /// <param name="actionResponse">The action response.</param>
        /// <param name="anonTypes">Anonymous types from InputSet entitiy objects"/>.</param>
        public static void Write(
            JsonWriter writer,
            Model model,
            JsonActionResponse actionResponse,
            IEnumerable<ModelEntityBase> anonTypes)
        {
            writer.WriteStartObject();

            // Null or empty output is left out, and Read then keeps Output null.
            if (!string.IsNullOrEmpty(actionResponse.Output))
            {
                writer.WritePropertyName("Output");
                writer.WriteValue(actionResponse.Output);
            }

            // An empty sequence is left out just like null, so Read yields null in both cases.
            if (actionResponse.ModifiedInputSet != null &&
                actionResponse.ModifiedInputSet.Any())
            {
                writer.WritePropertyName("ModifiedInputSet");
                // Pairs the items with the caller's anonymous types, which the reading side turns
                // into a name lookup for the items.
                JsonEntityObjectList.Write(writer, model, new JsonEntityObjectList
                {
                    Items = actionResponse.ModifiedInputSet,
                    AnonynmousTypes = anonTypes
                });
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
