using Newtonsoft.Json;
using System;

namespace DaldaVia.Data.Import
{
    /// <summary>
    /// Data object class encapsulating an import message.
    /// </summary>
    public class ImportMessage
    {
        /// <summary>
        /// Severity of the import message.
        /// </summary>
        public enum Kind
        {
            /// <summary>
            /// Information message.
            /// </summary>
            Information = 0,

            /// <summary>
            /// Warning message.
            /// </summary>
            Warning = 1,

            /// <summary>
            /// Error message.
            /// </summary>
            Error
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sheetName">Sheet name at which the import message was created.</param>
        /// <param name="rowNumber">Row number at which the import message was created.</param>
        /// <param name="severity">Severity of the import message.</param>
        /// <param name="message">The import message itself.</param>
        public ImportMessage(string sheetName, int rowNumber, Kind severity, string message)
        {
            SheetName = sheetName;
            RowNumber = rowNumber;
            Message = message;
            Severity = severity;
        }

        /// <summary>
        /// Sheet name at which the import message was created.
        /// </summary>
        public string SheetName { get; private set; }

        /// <summary>
        /// Row number at which the import message was created.
        /// </summary>
        public int RowNumber { get; private set; }

        /// <summary>
        /// The import message itself.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Severity of the import message.
        /// </summary>
        public Kind Severity { get; private set; }

        /// <summary>
        /// Writes an import message to a JSON string.
        /// </summary>
        /// <param name="writer">JSON writer to write to.</param>
        /// <param name="message">Import message to be serialized.</param>
        public static void Write(JsonWriter writer, ImportMessage message)
        {
            writer.WriteStartArray();
            writer.WriteValue(message.SheetName);
            writer.WriteValue(message.RowNumber);
            writer.WriteValue(ToString(message.Severity));
            writer.WriteValue(message.Message);
            writer.WriteEndArray();
        }

        /// <summary>
        /// Reads an import message from a JSON string.
        /// </summary>
        /// <param name="reader">JSON reader.</param>
        /// <returns>An import message deserialized.</returns>
        public static ImportMessage Read(JsonReader reader)
        {
            while (reader.TokenType == JsonToken.StartArray)
                reader.Read();

            if (reader.TokenType == JsonToken.EndArray) return null;
            var sheetName = (string)reader.Value;
            reader.Read();

            var rowNumber = (long)reader.Value;
            reader.Read();

            var severity = FromString((string)reader.Value);
            reader.Read();

            var message = (string)reader.Value;
            reader.Read();

            return new ImportMessage(sheetName, (int)rowNumber, severity, message);
        }

        /// <summary>
        /// Converts an import message severity to a string.
        /// </summary>
        /// <param name="kind">Import message severity.</param>
        /// <returns>String representation of import message severity.</returns>
        private static string ToString(Kind kind)
        {
            switch (kind)
            {
                case Kind.Information: return "I";
                case Kind.Warning: return "W";
                case Kind.Error: return "E";
                default: throw new ArgumentException("kind");
            }
        }

        /// <summary>
        /// Converts a string to an import message severity.
        /// </summary>
        /// <param name="kind">String representation of import message severity.</param>
        /// <returns>Import message severity.</returns>
        private static Kind FromString(string kind)
        {
            switch (kind)
            {
                case "I": return Kind.Information;
                case "W": return Kind.Warning;
                case "E": return Kind.Error;
                default: throw new ArgumentException("kind");
            }
        }
    }
}
