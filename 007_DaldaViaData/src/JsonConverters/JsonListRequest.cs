/*
 * Describes a request to fetch a named list from the service, with a method name and query
 * parameters. Write emits ListName, then Parameters when present, then MethodName. Read accepts
 * the properties in any order and leaves missing ones null. Parameter encoding is handed to
 * QueryParameterSerializer, which works against the same model on both sides.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Container class for the serialization of a WCF service list request.
    /// </summary>
    public class JsonListRequest
    {
        /// <summary>
        /// Gets or sets the name of the list.
        /// </summary>
        /// <value>The name of the list.</value>
        public string ListName { get; set; }

        /// <summary>
        /// Gets or sets the method name.
        /// </summary>
        /// <value>The name of the method.</value>
        public string MethodName { get; set; }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public IEnumerable<QueryParameter> Parameters { get; set; }

        /// <summary>
        /// Reads from jsonreader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="model">The model.</param>
        /// <returns>JsonListRequest.</returns>
        public static JsonListRequest Read(JsonReader reader, Model model)
        {
            var abort = false;
            var listRequest = new JsonListRequest();
            while (!abort)
            {
                // Stops at the end of input or at the first EndObject it meets, which relies on
                // QueryParameterSerializer.ReadJSON consuming the parameters' own closing tokens.
                abort = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "ListName":
                                reader.Read();
                                // A JSON null keeps ListName null; other values are stored as
                                // their text, so the number 5 becomes "5".
                                listRequest.ListName = reader.Value == null ? null : reader.Value.ToString();
                                break;
                            case "Parameters":
                                // No value Read comes first: the serializer is handed the reader
                                // while it is still on the property name.
                                listRequest.Parameters = QueryParameterSerializer.ReadJSON(reader, model);
                                break;
                            case "MethodName":
                                reader.Read();
                                listRequest.MethodName = reader.Value == null ? null : reader.Value.ToString();
                                break;
                        }

                        break;
                    case JsonToken.EndObject:
                        abort = true;
                        break;
                }
            }

            return listRequest;
        }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="model">The model.</param>
        /// <param name="listRequest">The list request.</param>
        public static void Write(JsonWriter writer, Model model, JsonListRequest listRequest)
        {
            // A null request writes nothing.
            if (listRequest != null)
            {
                writer.WriteStartObject();

                // Name and method are always written, with null values as JSON null, so Read sees
                // them and stores null.
                WriteProperty("ListName", listRequest.ListName, writer);

                // Parameters is left out when null, so Read also keeps it null.
                if (listRequest.Parameters != null)
                {
                    writer.WritePropertyName("Parameters");
                    QueryParameterSerializer.WriteJSON(writer, model, listRequest.Parameters, false);
                }

                WriteProperty("MethodName", listRequest.MethodName, writer);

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
            // WriteValue takes an object, so strings and nulls both go through this one helper.
            writer.WriteValue(value);
        }
    }
}
