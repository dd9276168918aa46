/*
 * Pairs a ServiceOperation value with an integer status code for the wire. Write sends the
 * operation as its enum name and the code as a JSON number. Read parses the name back
 * case-sensitively with Enum.Parse, and reads the code through its text with Convert.ToInt32.
 * Other response containers call both methods to embed this object.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Container class for serializing WCF service operation info.
    /// </summary>
    public class JsonServiceOperationInfo
    {
        /// <summary>
        /// The service operation
        /// </summary>
        private ServiceOperation serviceOperation;
        /// <summary>
        /// The status code
        /// </summary>
        private int statusCode;

        /// <summary>
        /// Gets or sets the type of the service operation.
        /// </summary>
        /// <value>The type of the service operation.</value>
        public ServiceOperation ServiceOperation
        {
            get
            {
                return this.serviceOperation;
            }

            set
            {
                this.serviceOperation = value;
            }
        }

        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        /// <value>The status code.</value>
        public int StatusCode
        {
            get
            {
                return this.statusCode;
            }

            set
            {
                this.statusCode = value;
            }
        }

        /// <summary>
        /// Reads from jsonreader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>JsonServiceOperationInfo.</returns>
        public static JsonServiceOperationInfo Read(JsonReader reader)
        {
            var abort = false;
            var jsonResult = new JsonServiceOperationInfo();
            while (!abort)
            {
                // Stops at the end of input or at this object's closing brace.
                abort = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        string propValue = reader.Value as string;
                        // Steps onto the value for every property name, so the values of unknown
                        // properties are skipped without being parsed.
                        reader.Read();
                        switch (propValue)
                        {
                            case "ServiceOperation":
                                // Matches the enum's names case-sensitively. Enum.Parse also
                                // accepts numeric text, an unknown name throws ArgumentException,
                                // and a JSON null throws on ToString.
                                jsonResult.ServiceOperation = (ServiceOperation)Enum.Parse(typeof(ServiceOperation), reader.Value.ToString(), false);
                                break;
                            case "StatusCode":
                                // Going through text lets both number and string tokens work: 200
                                // and "200" both give 200, while non-numeric text throws
                                // FormatException.
                                jsonResult.StatusCode = Convert.ToInt32(reader.Value.ToString());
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
        public static void Write(JsonWriter writer, JsonServiceOperationInfo jsonResult)
        {
            // A null value writes nothing.
            if (jsonResult != null)
            {
                writer.WriteStartObject();

                // Written as the enum member's name, which Read parses back.
                WriteProperty("ServiceOperation", jsonResult.ServiceOperation.ToString(), writer);
                // The boxed int reaches WriteValue(object) and goes out as a JSON number.
                WriteProperty("StatusCode", jsonResult.StatusCode, writer);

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
