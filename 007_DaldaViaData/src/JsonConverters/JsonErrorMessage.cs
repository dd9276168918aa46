/*
 * Carries an error's exception type, message and stack trace as strings. Read treats any error
 * with a non-empty message as fatal and throws JsonDeserializationException instead of returning.
 * A returned instance therefore always has a null or empty message. Write emits all three fields,
 * nulls included, so the object shape is fixed.
 */
using Newtonsoft.Json;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Container class for serializing error messages from WCF service.
    /// </summary>
    public class JsonErrorMessage
    {
        /// <summary>
        /// Gets or sets the exception type.
        /// </summary>
        /// <value>The exception type.</value>
        public string ExceptionType { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the stack trace.
        /// </summary>
        /// <value>The stack trace.</value>
        public string StackTrace { get; set; }

        /// <summary>
        /// Reads from jsonreader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>JsonErrorMessage.</returns>
        /// <exception cref="JsonDeserializationException"></exception>
        public static JsonErrorMessage Read(JsonReader reader)
        {
            var abort = false;
            var jsonResult = new JsonErrorMessage();
            while (!abort)
            {
                abort = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        string propValue = reader.Value as string;
                        // Steps onto the value right after every property name, known or not, so
                        // the scalar values of unknown properties are skipped.
                        reader.Read();
                        switch (propValue)
                        {
                            case "ExceptionType":
                                // A JSON null keeps the field null instead of failing on ToString;
                                // any other token is stored as its text.
                                jsonResult.ExceptionType = reader.Value == null ? null : reader.Value.ToString();
                                break;
                            case "Message":
                                jsonResult.Message = reader.Value == null ? null : reader.Value.ToString();
                                break;
                            case "StackTrace":
                                jsonResult.StackTrace = reader.Value == null ? null : reader.Value.ToString();
                                break;
                        }

                        break;
                    case JsonToken.EndObject:
                        abort = true;
                        break;
                }
            }

            // A missing or empty message counts as no error, so an object with only ExceptionType
            // or StackTrace is returned normally.
            if (!string.IsNullOrEmpty(jsonResult.Message))
            {
                // Passes the message, stack trace and exception type into the exception, with no
                // inner exception.
                throw new JsonDeserializationException(
                    string.Format("{0}", jsonResult.Message),
                    null,
                    string.Format("{0}", jsonResult.StackTrace),
                    jsonResult.ExceptionType);
            }

            return jsonResult;
        }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="jsonResult">The json result.</param>
        public static void Write(JsonWriter writer, JsonErrorMessage jsonResult)
        {
            // A null error writes nothing, not even a JSON null.
            if (jsonResult != null)
            {
                writer.WriteStartObject();

                // The fields are written in a fixed order, but Read accepts them in any order.
                WriteProperty("ExceptionType", jsonResult.ExceptionType, writer);
                WriteProperty("Message", jsonResult.Message, writer);
                WriteProperty("StackTrace", jsonResult.StackTrace, writer);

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
            // A null value is written as JSON null, which Read turns back into null.
            writer.WriteValue(value);
        }
    }
}
