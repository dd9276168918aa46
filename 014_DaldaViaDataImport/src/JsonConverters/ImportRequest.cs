/*
 * Carries one import job (a definition string, the raw source bytes and two flags) and converts it
 * to and from a flat JSON object with Newtonsoft.Json's streaming writer and reader. ToJSON writes
 * the four properties in a fixed order, and FromJSON walks tokens until the closing brace, so the
 * two round-trip each other. The byte array travels as a base64 string: WriteValue produces it and
 * ReadAsBytes decodes it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DaldaVia.Data.Import.JsonConverters
{
    public class ImportRequest
    {
        /// <summary>
        /// Stores the values as given. No argument is checked, so a null definition or null source
        /// data is kept.
        /// </summary>
        public ImportRequest(string definition, byte[] sourceData, bool saveOnSuccess, bool produceReport)
        {
            this.Definition = definition;
            this.SourceData = sourceData;
            this.SaveOnSuccess = saveOnSuccess;
            this.ProduceReport = produceReport;
        }

        public String Definition { get; private set; }

        public byte[] SourceData { get; private set; }

        public bool SaveOnSuccess { get; private set; }

        public bool ProduceReport { get; private set; }

        public static void ToJSON(JsonWriter writer, ImportRequest importRequest)
        {
            // A null request writes nothing at all, not even a JSON null, so the output gets no
            // value token for it.
            if (importRequest != null)
            {
                writer.WriteStartObject();

                writer.WritePropertyName("Definition");
                writer.WriteValue(importRequest.Definition);

                writer.WritePropertyName("SourceData");
                writer.WriteValue(importRequest.SourceData);

                writer.WritePropertyName("SaveOnSuccess");
                writer.WriteValue(importRequest.SaveOnSuccess);

                writer.WritePropertyName("ProduceReport");
                writer.WriteValue(importRequest.ProduceReport);

                writer.WriteEndObject();
            }
        }

        public static ImportRequest FromJSON(JsonReader reader)
        {
            bool eof = false;
            string definition = null;
            byte[] data = null;
            bool saveOnSuccess = false;
            bool produceReport = false;

            while (!eof)
            {
                // Read returns false at the end of input, which ends the loop after this token is
                // handled. The switch below also ends the loop at the first EndObject.
                eof = !reader.Read();

                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "Definition":
                                reader.Read();
                                definition = (string)reader.Value;
                                break;

                            case "SourceData":
                                // ReadAsBytes moves to the value itself and decodes the base64
                                // string, so this case needs no separate Read, unlike the other
                                // three.
                                data = reader.ReadAsBytes();
                                break;

                            case "SaveOnSuccess":
                                reader.Read();
                                // The cast expects a JSON boolean. If the property is absent from
                                // the input, the flag keeps the false set above.
                                saveOnSuccess = (bool)reader.Value;
                                break;

                            case "ProduceReport":
                                reader.Read();
                                produceReport = (bool)reader.Value;
                                break;
                        }

                        break;

                    case JsonToken.EndObject:
                        eof = true;
                        break;

                    case JsonToken.StartObject:
                        break;
                }
            }

            return new ImportRequest(definition, data, saveOnSuccess, produceReport);
        }
    }
}
