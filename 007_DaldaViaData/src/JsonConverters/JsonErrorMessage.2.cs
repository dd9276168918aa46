namespace DaldaVia.Data.JsonConverters
{
    using Newtonsoft.Json;

    using DataModel;

    /// <summary>
    /// Represent an exception send over JSON.
    /// </summary>
    public class JsonErrorMessage
    {
        /// <summary>
        /// Gets or sets the type of exception.
        /// </summary>
        public string ExceptionType { get; set; }

        /// <summary>
        /// Gets or sets the message of the exception.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the stack trace of the exception.
        /// </summary>
        public string StackTrace { get; set; }

        /// <summary>
        /// Reads from the given <see cref="JsonReader"/>
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>A <see cref="JsonErrorMessage"/> instance.</returns>
        public static JsonErrorMessage Read(JsonReader reader)
        {
            var endOfObjectReached = false;
            var jsonErrorMessage = new JsonErrorMessage();

            while (!endOfObjectReached)
            {
                endOfObjectReached = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        var propName = reader.Value as string;
                        // The value token is read ahead for every property name, including unknown
                        // ones, which skips the value only when it is a scalar.
                        reader.Read();

                        switch (propName)
                        {
                            case "ExceptionType":
                                jsonErrorMessage.ExceptionType = reader.Value == null ? null : reader.Value.ToString();
                                break;
                            case "Message":
                                jsonErrorMessage.Message = reader.Value == null ? null : reader.Value.ToString();
                                break;
                            case "StackTrace":
                                jsonErrorMessage.StackTrace = reader.Value == null ? null : reader.Value.ToString();
                                break;
                        }

                        break;

                    case JsonToken.EndObject:
                        endOfObjectReached = true;
                        break;
                }
            }

            // Reading always throws when the message is non-empty, so callers get the message
            // object back only when there is no error.
            if(!string.IsNullOrEmpty(jsonErrorMessage.Message))
            {
                throw new JsonDeserializationException(string.Format("{0}", jsonErrorMessage.Message), null, string.Format("{0}", jsonErrorMessage.StackTrace), jsonErrorMessage.ExceptionType);
            }

            return jsonErrorMessage;
        }

        /// <summary>
        /// Writes the specified JSON result.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="jsonResult">The JSON result.</param>
        public static void Write(JsonWriter writer, JsonErrorMessage jsonResult)
        {
            if (jsonResult != null)
            {
                writer.WriteStartObject();

                // All three properties are always written, using JSON null for missing values.
                WriteProperty("ExceptionType", jsonResult.ExceptionType, writer);
                WriteProperty("Message", jsonResult.Message, writer);
                WriteProperty("StackTrace", jsonResult.StackTrace, writer);

                writer.WriteEndObject();
            }
        }

        /// <summary>
        /// Writes a property with pair of value to the given <see cref="JsonWriter"/>.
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
