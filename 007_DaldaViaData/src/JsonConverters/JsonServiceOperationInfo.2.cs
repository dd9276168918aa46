/*
 * Converts a service operation and its numeric status code to and from a flat JSON object. Read
 * advances past each value before dispatching on the property name and stops at the first
 * EndObject. Write always emits both properties.
 */
using Newtonsoft.Json;
using System;

namespace DaldaVia.Data.JsonConverters
{
  /// <summary>
  /// This class represents the service operation info for client server exchange.
  /// </summary>
  public class JsonServiceOperationInfo
  {
    /// <summary>
    /// Zero until set, and Read leaves it at zero when StatusCode is absent.
    /// </summary>
    private int statusCode = 0;
    private ServiceOperation serviceOperation;

    public ServiceOperation ServiceOperation { 
      get { return this.serviceOperation; } 
      set { this.serviceOperation = value; } 
    }

    public int StatusCode { 
      get { return this.statusCode; } 
      set { this.statusCode = value; } 
    }


    public static JsonServiceOperationInfo Read(JsonReader reader) {
      bool done = false;
      JsonServiceOperationInfo jsonJsonSchemaInfo = new JsonServiceOperationInfo();

      while (!done) {
        done = !reader.Read();

        switch (reader.TokenType) {
          case JsonToken.EndObject:
            done = true;
            break;

          case JsonToken.PropertyName:
            string elementName = reader.Value as string;
            reader.Read();

            switch (elementName) {
              case "ServiceOperation":
                // Matching is case-sensitive, so the name that Write emits parses back. An unknown
                // name makes Enum.Parse throw.
                jsonJsonSchemaInfo.ServiceOperation = (ServiceOperation)Enum.Parse(typeof(ServiceOperation), reader.Value.ToString(), false);
                break;

              case "StatusCode":
                // Text that is not a valid 32-bit integer makes Convert.ToInt32 throw.
                jsonJsonSchemaInfo.StatusCode = System.Convert.ToInt32(reader.Value.ToString());
                break;
            }

            break;
        }
      }

      return jsonJsonSchemaInfo;
    }

    public static void Write(JsonWriter writer, JsonServiceOperationInfo jsonResult) {
      if (jsonResult == null) {
        return;
      }

      writer.WriteStartObject();

      // Written by name rather than number so that Read can parse it with Enum.Parse.
      WriteProperty("ServiceOperation", jsonResult.ServiceOperation.ToString(), writer);
      WriteProperty("StatusCode", jsonResult.StatusCode, writer);

      writer.WriteEndObject();
    }

    private static void WriteProperty(string name, object value, JsonWriter writer) {
      writer.WritePropertyName(name);
      writer.WriteValue(value);
    }
  }
}
