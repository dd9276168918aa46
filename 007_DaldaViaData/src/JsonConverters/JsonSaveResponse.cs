/*
 * Carries the result of a save call: which service operation ran and its status code, plus error
 * details. Both parts start as empty instances, so Write emits both objects unless a caller sets
 * one to null. Read reads the value token after each property name itself, so the nested readers
 * begin on an opening brace, which they skip. A non-empty error message in the stream surfaces as
 * a JsonDeserializationException from JsonErrorMessage.Read.
 */
using Newtonsoft.Json;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Container class for serializing WCF service save responses.
    /// </summary>
    sealed class JsonSaveResponse
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonSaveResponse"/> class.
        /// </summary>
        internal JsonSaveResponse()
        {
            // Non-null defaults let both properties be used without null checks.
            this.ServiceOperationInfo = new JsonServiceOperationInfo();
            this.Error = new JsonErrorMessage();
        }

        /// <summary>
        /// Gets or sets the service operation info.
        /// </summary>
        /// <value>The service operation info.</value>
        public JsonServiceOperationInfo ServiceOperationInfo { get; set; }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>The error.</value>
        public JsonErrorMessage Error { get; set; }

        /// <summary>
        /// Reads the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>JsonSaveResponse.</returns>
        public static JsonSaveResponse Read(JsonReader reader)
        {
            var abort = false;
            var jsonResult = new JsonSaveResponse();
            while (!abort)
            {
                abort = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        string propValue = reader.Value as string;
                        // Advances to the value for every property; for objects this is the
                        // opening brace, which the nested Read skips before reading fields.
                        reader.Read();
                        switch (propValue)
                        {
                            case "ServiceOperationInfo":
                                // ServiceOperation must be a known enum name and StatusCode
                                // numeric text, or JsonServiceOperationInfo.Read throws.
                                jsonResult.ServiceOperationInfo = JsonServiceOperationInfo.Read(reader);
                                break;
                            case "Error":
                                // Throws when the error carries a message, so only message-free
                                // errors are stored.
                                jsonResult.Error = JsonErrorMessage.Read(reader);
                                break;
                        }

                        break;
                    case JsonToken.EndObject:
                        abort = true;
                        break;
                }
            }

            return jsonResult;
        }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="jsonResult">The json result.</param>
        public static void Write(JsonWriter writer, JsonSaveResponse jsonResult)
        {
            // A null response writes nothing.
            if (jsonResult != null)
            {
                writer.WriteStartObject();

                if (jsonResult.ServiceOperationInfo != null)
                {
                    writer.WritePropertyName("ServiceOperationInfo");
                    JsonServiceOperationInfo.Write(writer, jsonResult.ServiceOperationInfo);
                }

                if (jsonResult.Error != null)
                {
                    // Unlike the select and environment results, this object names the error Error
                    // rather than Exception.
                    writer.WritePropertyName("Error");
                    JsonErrorMessage.Write(writer, jsonResult.Error);
                }

                writer.WriteEndObject();
            }
        }

        /// <summary>
        /// Writes the property.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="writer">The writer.</param>
        private static void WriteProperty(string name, object value, JsonWriter writer)
        {
            writer.WritePropertyName(name);
            writer.WriteValue(value);
        }
    }
}
