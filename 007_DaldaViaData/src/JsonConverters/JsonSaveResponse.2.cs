using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DaldaVia.Data.JsonConverters
{
  /// <summary>
  /// This class represents the save response for client server exchange.
  /// </summary>
  internal sealed class JsonSaveResponse
  {
    #region Constructors

    /// <summary>
    /// Constructor. Constructs the service operation info and error message for save response.
    /// </summary>
    internal JsonSaveResponse() {
      // Both parts start non-null, so a response whose JSON lacks either property still exposes an
      // empty object instead of null.
      this.ServiceOperationInfo = new JsonServiceOperationInfo();
      this.Error = new JsonErrorMessage();
    }

    #endregion

    #region Properties

    public JsonServiceOperationInfo ServiceOperationInfo { get; set; }

    public JsonErrorMessage Error { get; set; }
    
    #endregion

    #region Serialization Methods

    /// <summary>Reads saved result from JSON text via the reader.</summary>
    /// <param name="reader">JSON reader to read from the JSON object.</param>
    /// <returns>The saved result.</returns>
    public static JsonSaveResponse Read(JsonReader reader)
    {
      bool done = false;
      JsonSaveResponse jsonResult = new JsonSaveResponse();

      // Ends at the first EndObject this loop sees or at end of input. Nested objects are read to
      // their own EndObject by the child Read methods, so the EndObject seen here belongs to this
      // response.
      while (!done) {
        done = !reader.Read();

        switch (reader.TokenType) {
          case JsonToken.EndObject:
            done = true;
            break;

          case JsonToken.PropertyName:
            string elementName = reader.Value as string;
            // Moves onto the value, so each child reader starts at the value's StartObject token.
            reader.Read();

            switch (elementName) {
              case "ServiceOperationInfo":
                jsonResult.ServiceOperationInfo = JsonServiceOperationInfo.Read(reader);
                break;

              case "Error":
                jsonResult.Error = JsonErrorMessage.Read(reader);
                break;
            }

            break;
        }
      }

      return jsonResult;
    }

    /// <summary>Writes the saved result in JSON form via the writer.</summary>
    /// <param name="writer">JSON writer to write the JSON object to.</param>
    /// <param name="jsonResult">Saved result to write.</param>
    public static void Write(JsonWriter writer, JsonSaveResponse jsonResult) {
      // A null response writes nothing at all, not even a JSON null, so the caller must not have
      // written a property name first.
      if (jsonResult == null) {
        return;
      }

      writer.WriteStartObject();

      // Null parts are left out entirely. Read then keeps the default empty instance for them, so
      // null does not round-trip.
      if (jsonResult.ServiceOperationInfo != null) {
        writer.WritePropertyName("ServiceOperationInfo");
        JsonServiceOperationInfo.Write(writer, jsonResult.ServiceOperationInfo);
      }

      if (jsonResult.Error != null) {
        writer.WritePropertyName("Error");
        JsonErrorMessage.Write(writer, jsonResult.Error);
      }

      writer.WriteEndObject();
    }

    // Write JSON property to writer.
    private static void WriteProperty(string name, object value, JsonWriter writer)
    {
      writer.WritePropertyName(name);
      writer.WriteValue(value);
    }

    #endregion
  }
}
