/*
 * Carries a request to run an action on the service: which action and entity type, the input
 * entities as full objects or as bare UUIDs, optional parameter objects, and a flag asking for the
 * changed inputs back. Write emits a flat JSON object. Read walks the tokens until that object's
 * end and hands entity lists to JsonEntityObjectList, so both sides share one layout. Read skips
 * the opening brace and any property names it does not know. It depends on each nested reader
 * consuming its whole sub-object, so that the next EndObject it meets is its own.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Container class for serializing action request data.
    /// </summary>
    public class JsonActionRequest
    {
        /// <summary>
        /// Gets or sets the action id.
        /// </summary>
        /// <value>The action id.</value>
        public Guid ActionId { get; set; }

        /// <summary>
        /// Gets or sets the input set.
        /// </summary>
        /// <value>The input set.</value>
        public JsonEntityObjectList InputSet { get; set; }

        /// <summary>
        /// List of entity Uuids to be processed by the action. Intended for usage with a large number of
        /// input entities. If not used, input entities should be supplied in the InputSet property.
        /// </summary>
        /// <value>The UUIDs of the input set.</value>
        public Guid[] InputSetUuids { get; set; }

        /// <summary>
        /// Gets or sets the parameter.
        /// </summary>
        /// <value>The parameter.</value>
        public JsonEntityObjectList Parameter { get; set; }

        /// <summary>
        /// True to return modified values of InputSet entity objects after ActionScript execution.
        /// </summary>
        /// <returns>True to return edited entity objects.</returns>
        public bool FetchModifications { get; set; }

        /// <summary>
        /// Id of action entity type.
        /// </summary>
        /// <value>The entity type id.</value>
        public Guid EntityTypeId { get; set; }

        /// <summary>
        /// Reads from jsonreader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="model">The model.</param>
        /// <param name="environment">The environment.</param>
        /// <returns>JsonActionRequest.</returns>
        public static JsonActionRequest Read(JsonReader reader, Model model, Environment environment)
        {
            // The loop ends either at the end of input, when Read returns false, or at this
            // object's closing brace.
            bool abort = false;
            var action = new JsonActionRequest();
            while (!abort)
            {
                abort = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        // Only property names drive this switch; other tokens, including the
                        // opening brace and the scalar values of unknown properties, fall through
                        // and are skipped.
                        switch (reader.Value as string)
                        {
                            case "ActionId":
                                // Advances from the property name to its value, which the Guid
                                // constructor parses, so the value must be Guid text or the read
                                // throws.
                                reader.Read();
                                action.ActionId = new Guid(reader.Value.ToString());
                                break;
                            case "EntityTypeId":
                                reader.Read();
                                action.EntityTypeId = new Guid(reader.Value.ToString());
                                break;
                            case "InputSet":
                                // No value Read comes first here: JsonEntityObjectList.Read starts
                                // on the property name and ignores the opening brace it reads
                                // first.
                                action.InputSet = JsonEntityObjectList.Read(reader, model, environment);
                                break;
                            case "InputSetUuids":
                                reader.Read();
                                // The UUIDs travel as a single string value that itself contains a
                                // JSON array, matching Write, so that text is deserialized a
                                // second time into Guid[].
                                action.InputSetUuids = JsonConvert.DeserializeObject<Guid[]>(reader.Value.ToString());
                                break;
                            case "Parameter":
                                action.Parameter = JsonEntityObjectList.Read(reader, model, environment);
                                break;
                            case "FetchModifications":
                                reader.Read();
                                // This is a direct cast, so the token must be a JSON boolean; any
                                // other token type raises InvalidCastException.
                                action.FetchModifications = (bool)reader.Value;
                                break;
                        }
                        break;
                    case JsonToken.EndObject:
                        abort = true;
                        break;
                }
            }

            return action;
        }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="model">The model.</param>
        /// <param name="actionRequest">The action request.</param>
        public static void Write(JsonWriter writer, Model model, JsonActionRequest actionRequest)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("ActionId");
            // Both ids are always written, as Guid text, so Read always finds them.
            writer.WriteValue(actionRequest.ActionId.ToString());

            writer.WritePropertyName("EntityTypeId");
            writer.WriteValue(actionRequest.EntityTypeId.ToString());

            if (actionRequest.InputSet != null)
            {
                writer.WritePropertyName("InputSet");
                JsonEntityObjectList.Write(writer, model, actionRequest.InputSet);
            }

            // A null list is left out entirely, and Read then leaves the matching property null.
            if (actionRequest.InputSetUuids != null)
            {
                writer.WritePropertyName("InputSetUuids");
                // The array is serialized into a string first, so the wire carries a string rather
                // than a nested array; Read reverses this step.
                writer.WriteValue(JsonConvert.SerializeObject(actionRequest.InputSetUuids));
            }

            if (actionRequest.Parameter != null)
            {
                writer.WritePropertyName("Parameter");
                JsonEntityObjectList.Write(writer, model, actionRequest.Parameter);
            }

            writer.WritePropertyName("FetchModifications");
            // Always written, so a reader sees false rather than a missing flag.
            writer.WriteValue(actionRequest.FetchModifications);

            writer.WriteEndObject();
        }
    }
}
