/*
 * Reads and writes a list request made of a list name, a method name and query parameters. Read
 * sets properties by name until the first closing brace and passes Parameters, with the model, to
 * QueryParameterSerializer.ReadJSON. Write always emits both names, writing JSON null for a
 * missing one, and adds Parameters only when present.
 */
namespace DaldaVia.Data.JsonConverters
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using Newtonsoft.Json;

    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.QueryLanguage;

    /// <summary>
    /// Container class for JSON serialization and deserilaization of an ListRequest.
    /// </summary>
    public class JsonListRequest
    {
        public string ListName { get; set; }

        public string MethodName { get; set; }

        public IEnumerable<QueryParameter> Parameters { get; set; }

        /// <summary>
        /// A null token for ListName or MethodName reads back as null instead of throwing, so a
        /// request written with a null ListName round-trips as null.
        /// </summary>
        public static JsonListRequest Read(JsonReader reader, Model model)
        {
            var endOfObjectReached = false;
            var jsonListRequest = new JsonListRequest();

            while (!endOfObjectReached)
            {
                endOfObjectReached = !reader.Read();
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "ListName":
                                reader.Read();
                                jsonListRequest.ListName = reader.Value == null ? null : reader.Value.ToString();
                                break;
                            case "Parameters":
                                // The serializer gets the reader still on the property name and
                                // must consume the whole value, since the first EndObject this
                                // loop sees ends it.
                                jsonListRequest.Parameters = QueryParameterSerializer.ReadJSON(reader, model);
                                break;
                            case "MethodName":
                                reader.Read();
                                jsonListRequest.MethodName = reader.Value == null ? null : reader.Value.ToString();
                                break;
                        }

                        break;

                    case JsonToken.EndObject:
                        endOfObjectReached = true;
                        break;
                }
            }

            return jsonListRequest;
        }

        public static void Write(JsonWriter writer, Model model, JsonListRequest listRequest)
        {
            // A null request writes nothing at all.
            if (listRequest != null)
            {
                writer.WriteStartObject();

                WriteProperty("ListName", listRequest.ListName, writer);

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
        /// Writes a property with pair of value to the given <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="writer">The writer.</param>
        private static void WriteProperty(string name, object value, JsonWriter writer)
        {
            writer.WritePropertyName(name);
            // WriteValue with an object argument writes a null value as JSON null and otherwise
            // writes the value's JSON form.
            writer.WriteValue(value);
        }
    }
}
