/*
 * Describes a query request: the query text, its parameters and an optional result count. Write
 * always sends Count as an escaped string and sends Parameters only when present. Read reverses
 * the escaping and parses the count, mapping a blank value to -1 and rejecting non-numbers.
 * Parameters go through QueryParameterSerializer with the shared model.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Container class for serializing WCF service select requests.
    /// </summary>
    public class JsonSelectRequest
    {
        /// <summary>
        /// Gets or sets the select query.
        /// </summary>
        /// <value>The select query.</value>
        public string Query { get; set; }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public IEnumerable<QueryParameter> Parameters { get; set; }

        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>The count.</value>
        public int? Count { get; set; }

        /// <summary>
        /// Reads from jsonreader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="model">The model.</param>
        /// <returns>JsonSelectRequest.</returns>
        public static JsonSelectRequest Read(JsonReader reader, Model model)
        {
            var abort = false;
            var listRequest = new JsonSelectRequest();
            while (!abort)
            {
                // Ends at the end of input or at the first EndObject; nested parameter tokens are
                // consumed by QueryParameterSerializer.ReadJSON.
                abort = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "Query":
                                reader.Read();
                                listRequest.Query = reader.Value == null ? null : reader.Value.ToString();
                                break;
                            case "Parameters":
                                // Called while the reader is still on the property name.
                                listRequest.Parameters = QueryParameterSerializer.ReadJSON(reader, model);
                                break;
                            case "Count":
                                reader.Read();
                                // Count arrives as text that Write percent-escaped with
                                // Uri.EscapeDataString, so it is unescaped before parsing; a JSON
                                // null gives null here.
                                var intValue = reader.Value == null ? null : Uri.UnescapeDataString(reader.Value.ToString());
                                // -1 is stored when the value is null or blank. A value such as
                                // "25" parses to 25, and "abc" throws ArgumentException.
                                int value = -1;
                                if (!string.IsNullOrEmpty(intValue))
                                {
                                    if (!int.TryParse(intValue, out value))
                                    {
                                        throw new ArgumentException("count");
                                    }
                                }

                                // Count is set only when the property appears; without it the
                                // value stays null rather than -1.
                                listRequest.Count = value;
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
        /// <param name="selectRequest">The select request.</param>
        public static void Write(JsonWriter writer, Model model, JsonSelectRequest selectRequest)
        {
            // A null request writes nothing.
            if (selectRequest != null)
            {
                writer.WriteStartObject();

                // A null query is written as JSON null and read back as null.
                WriteProperty("Query", selectRequest.Query, writer);

                if (selectRequest.Parameters != null)
                {
                    writer.WritePropertyName("Parameters");
                    QueryParameterSerializer.WriteJSON(writer, model, selectRequest.Parameters, false);
                }

                // Count is always written, as a string; a count of 50 goes out as "50", which
                // needs no escaping.
                WriteProperty("Count", Uri.EscapeDataString(selectRequest.Count.ToString()), writer);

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
            // Accepts any object, so strings and nulls share one path.
            writer.WriteValue(value);
        }
    }
}
