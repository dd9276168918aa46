/*
 * Converts query parameters to and from JSON with Json.NET. WriteJSON writes each parameter as an
 * object of Name, Type and Value. Type is the value's short CLR type name or one of the three
 * marker names below, and Value is text, base64 or an entity object array. ReadJSON walks the same
 * shape token by token, and ReadValue turns each Value back into a typed object by the Type read
 * before it. Entity objects are handled by EntityObjectJsonConverter in both directions.
 */
namespace DaldaVia.Data.JsonConverters
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.QueryLanguage;

    using Newtonsoft.Json;

    /// <summary>
    /// Query parameters on the wire: an array of objects with Name, Type and Value; entity objects travel as
    /// homogenous entity object arrays.
    /// </summary>
    public static class QueryParameterSerializer
    {
        private const string EntityObjectType = "EntityObject";

        private const string EntityObjectsType = "EntityObjects";

        private const string BinaryType = "Binary";

        /// <summary>
        /// Reads the array that follows the reader's position (a property name or the start of input).
        /// </summary>
        public static IEnumerable<QueryParameter> ReadJSON(JsonReader reader, Model model)
        {
            // Moves from the property name or start of input onto the array. A JSON null yields
            // null, not an empty list.
            reader.Read();
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var parameters = new List<QueryParameter>();
            // Each pass lands on a parameter's StartObject. The inner loop then stops on each
            // property name and reads its value right after it.
            while (reader.Read() && reader.TokenType != JsonToken.EndArray)
            {
                string name = null;
                string type = null;
                object value = null;
                while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                {
                    switch ((string)reader.Value)
                    {
                        case "Name":
                            name = reader.ReadAsString();
                            break;
                        case "Type":
                            type = reader.ReadAsString();
                            break;
                        // Uses the Type seen so far. If Value precedes Type in the object, type is
                        // still null and the value comes back null.
                        case "Value":
                            value = ReadValue(reader, type, model);
                            break;
                    }
                }

                // A parameter with no Value property is still added, with a null value.
                parameters.Add(new QueryParameter(name, value));
            }

            return parameters;
        }

        /// <summary>
        /// Writes the parameters as an array; with <paramref name="omitNullValues"/> parameters without a value are left out.
        /// </summary>
        public static void WriteJSON(JsonWriter writer, Model model, IEnumerable<QueryParameter> parameters, bool omitNullValues)
        {
            writer.WriteStartArray();
            foreach (var parameter in parameters)
            {
                // DBNull counts as null. It is then skipped under omitNullValues, or written with
                // a null Type so that ReadValue returns null.
                var value = parameter.Value == DBNull.Value ? null : parameter.Value;
                if (value == null && omitNullValues)
                {
                    continue;
                }

                writer.WriteStartObject();
                writer.WritePropertyName("Name");
                writer.WriteValue(parameter.Name);
                writer.WritePropertyName("Type");
                // A single entity object is wrapped in a one-element array, so both entity cases
                // share one array format. The Type name tells the reader whether to unwrap the
                // first element.
                var entityObject = value as EntityObject;
                var entityObjects = value as IEnumerable<EntityObject>;
                var bytes = value as byte[];
                if (entityObject != null || entityObjects != null)
                {
                    writer.WriteValue(entityObject != null ? EntityObjectType : EntityObjectsType);
                    writer.WritePropertyName("Value");
                    EntityObjectJsonConverter.WriteHomogenousEntityObjectArray(entityObjects ?? new[] { entityObject }, writer, new HashSet<Guid>());
                }
                else if (bytes != null)
                {
                    writer.WriteValue(BinaryType);
                    writer.WritePropertyName("Value");
                    writer.WriteValue(Convert.ToBase64String(bytes));
                }
                else if (value == null || value is Guid || value is IConvertible)
                {
                    // Writes the short name, such as Int32 or Guid. ReadValue resolves it by
                    // prefixing "System.".
                    writer.WriteValue(value == null ? null : value.GetType().Name);
                    writer.WritePropertyName("Value");
                    // DateTime uses the round-trip "o" format so its kind and fractional seconds
                    // survive. Every other value is invariant text, so decimals always use a dot.
                    writer.WriteValue(value is DateTime ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                else
                {
                    // Any other value, such as a list of numbers, cannot be written and fails
                    // here.
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Query parameter '{0}' of type {1} cannot be written as JSON.", parameter.Name, value.GetType()));
                }

                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }

        private static object ReadValue(JsonReader reader, string type, Model model)
        {
            // Entity values are read straight from their array without the Read below. For a
            // single EntityObject, an empty array gives null through FirstOrDefault.
            if (type == EntityObjectType || type == EntityObjectsType)
            {
                var entityObjects = EntityObjectJsonConverter.ReadHomogenousEntityObjectArray(reader, model, null, null);
                return type == EntityObjectType ? (object)entityObjects.FirstOrDefault() : entityObjects.ToList();
            }

            reader.Read();
            if (reader.TokenType == JsonToken.Null || type == null)
            {
                return null;
            }

            // With Json.NET's default date parsing, an ISO date string already arrives as a
            // DateTime and is returned unchanged.
            if (reader.Value is DateTime)
            {
                return reader.Value;
            }

            // Number and string tokens are both turned into invariant text first, so they convert
            // the same way.
            var text = Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
            switch (type)
            {
                case BinaryType:
                    return Convert.FromBase64String(text);
                case "Guid":
                    return new Guid(text);
                case "DateTime":
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                default:
                    // For example, Type "Int32" with text "42" resolves System.Int32 and returns
                    // the int 42. An unknown type name throws, because GetType is called with
                    // throwOnError true.
                    return Convert.ChangeType(text, Type.GetType("System." + type, true), CultureInfo.InvariantCulture);
            }
        }
    }
}
