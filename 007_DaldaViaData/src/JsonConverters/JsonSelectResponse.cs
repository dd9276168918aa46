/*
 * Carries the result of a select call: an entity object list, error details and service operation
 * info, each starting as an empty instance. Write emits the list only when both the list and the
 * model are present, and it names the error Exception. Read rebuilds each part through its own
 * reader and turns an error with a message into a JsonDeserializationException. A returned
 * response therefore never carries an error message.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Container class for serializing WCF select responses.
    /// </summary>
    public class JsonSelectResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JsonSelectResponse" /> class.
        /// </summary>
        public JsonSelectResponse()
        {
            this.ServiceOperationInfo = new JsonServiceOperationInfo();
            this.Error = new JsonErrorMessage();
            this.EntityObjectList = new JsonEntityObjectList();
        }

        /// <summary>
        /// Gets or sets the select result.
        /// </summary>
        /// <value>The select result.</value>
        public JsonEntityObjectList EntityObjectList { get; set; }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>The error.</value>
        public JsonErrorMessage Error { get; set; }

        /// <summary>
        /// Gets or sets the service operation info.
        /// </summary>
        /// <value>The service operation info.</value>
        public JsonServiceOperationInfo ServiceOperationInfo { get; set; }

        /// <summary>
        /// Reads from jsonreader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="model">The model.</param>
        /// <param name="environment">The environment.</param>
        /// <returns>JsonSelectResponse.</returns>
        public static JsonSelectResponse Read(JsonReader reader, Model model, Environment environment)
        {
            var abort = false;
            var selectResponse = new JsonSelectResponse();
            // Gives the default list an empty type array, so a response without EntityObjectList
            // still has non-null AnonynmousTypes, though Items stays null.
            selectResponse.EntityObjectList.AnonynmousTypes = new ModelEntityBase[0];
            while (!abort)
            {
                abort = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "EntityObjectList":
                                // No value Read comes first: JsonEntityObjectList.Read starts on
                                // the property name and skips the opening brace.
                                selectResponse.EntityObjectList = JsonEntityObjectList.Read(reader, model, environment);
                                break;
                            case "Exception":
                                // JsonErrorMessage.Read itself throws when the error has a
                                // message.
                                selectResponse.Error = JsonErrorMessage.Read(reader);
                                break;
                            case "ServiceOperationInfo":
                                // Called on the property name; JsonServiceOperationInfo.Read skips
                                // the opening brace it meets first.
                                selectResponse.ServiceOperationInfo = JsonServiceOperationInfo.Read(reader);
                                break;
                        }

                        break;
                    case JsonToken.EndObject:
                        abort = true;
                        break;
                }
            }

            // Error is never null here, because the constructor sets it and the readers above
            // return instances, so Message can be read without a check.
            if (!string.IsNullOrEmpty(selectResponse.Error.Message))
            {
                // Carries the message, stack trace and exception type over into the exception,
                // with no inner exception.
                throw new JsonDeserializationException(
                    string.Format("{0}", selectResponse.Error.Message), 
                    null, 
                    string.Format("{0}", selectResponse.Error.StackTrace),
                    selectResponse.Error.ExceptionType);
            }

            return selectResponse;
        }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="model">The model.</param>
        /// <param name="selectResponse">The select response.</param>
        public static void Write(JsonWriter writer, Model model, JsonSelectResponse selectResponse)
        {
            writer.WriteStartObject();

            // Without a model the list is left out, and Read then keeps the empty default list.
            if (selectResponse.EntityObjectList != null && model != null)
            {
                writer.WritePropertyName("EntityObjectList");
                JsonEntityObjectList.Write(writer, model, selectResponse.EntityObjectList);
            }

            if (selectResponse.Error != null)
            {
                // Named Exception here, matching the case Read looks for.
                writer.WritePropertyName("Exception");
                JsonErrorMessage.Write(writer, selectResponse.Error);
            }

            if (selectResponse.ServiceOperationInfo != null)
            {
                writer.WritePropertyName("ServiceOperationInfo");
                // Always present with the defaults, since the constructor creates it.
                JsonServiceOperationInfo.Write(writer, selectResponse.ServiceOperationInfo);
            }

            writer.WriteEndObject();
        }
    }
}
