/*
 * Reads and writes a select request (a query string, optional parameters and a row count) as one
 * JSON object through Newtonsoft readers and writers. Read consumes tokens until the first
 * EndObject or the end of input, and Write emits the property names that Read looks for, so the
 * two must stay in step. Parameters are passed to QueryParameterSerializer with the same model on
 * both sides.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.JsonConverters
{
  public class JsonSelectRequest
  {
    public string Query { 
      get; 
      set; 
    }
    public IEnumerable<QueryParameter> Parameters { 
      get; 
      set; 
    }
    public int? Count {
      get;
      set;
    }
    public static JsonSelectRequest Read(JsonReader reader, Model model) {
      bool done = false;
      JsonSelectRequest result = new JsonSelectRequest();

      while (!done) {
        done = !reader.Read();

        switch (reader.TokenType) {
          case JsonToken.EndObject:
            done = true;
            break;

          case JsonToken.PropertyName:
            string elementName = reader.Value as string;

            switch (elementName) {
              case "Query":
                reader.Read();
                result.Query = reader.Value == null ? null : reader.Value.ToString();
                break;

              // The reader is handed over still on the property name, whereas Query and Count
              // advance to their value themselves.
              case "Parameters":
                result.Parameters = QueryParameterSerializer.ReadJSON(reader, model);
                break;

              case "Count":
                reader.Read();
                // Count is URI-unescaped before parsing. A null or empty value leaves -1, and
                // unparsable text throws.
                int count = -1;
                string s = reader.Value == null ? null : Uri.UnescapeDataString(reader.Value.ToString());
                if (!string.IsNullOrEmpty(s) && !Int32.TryParse(s, out count)) {
                  throw new ArgumentException("count");
                }
                result.Count = count;
                break;
            }

            break;
        }
      }

      return result;
    }

    public static void Write(JsonWriter writer, Model model, JsonSelectRequest selectRequest) {
      if (selectRequest == null) {
        return;
      }

      writer.WriteStartObject();

      WriteProperty("Query", selectRequest.Query, writer);

      if (selectRequest.Parameters != null) {
        writer.WritePropertyName("Parameters");
        QueryParameterSerializer.WriteJSON(writer, model, selectRequest.Parameters, false);
      }

      // A null Count formats as an empty string, which Read turns back into -1.
      WriteProperty("Count", Uri.EscapeDataString(selectRequest.Count.ToString()), writer);

      writer.WriteEndObject();

    }

    private static void WriteProperty(string name, object value, JsonWriter writer) {
      writer.WritePropertyName(name);
      writer.WriteValue(value);
    }
  }
}
