/*
 * Groups preview worksheets into a workbook and serializes them as a Worksheets array. Each sheet
 * is handed to PreviewWorksheet, which writes or reads its own object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.Data.Import
{
    public class PreviewWorkbook
    {
        public PreviewWorkbook(IEnumerable<PreviewWorksheet> worksheets)
        {
            this.Worksheets = worksheets;
        }

        public IEnumerable<PreviewWorksheet> Worksheets { get; private set; }

        public static void Write(JsonWriter writer, PreviewWorkbook workbook)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("Worksheets");
            writer.WriteStartArray();

            foreach (var worksheet in workbook.Worksheets)
            {
                PreviewWorksheet.Write(writer, worksheet);
            }

            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        public static PreviewWorkbook Read(JObject json)
        {
            JToken exception = null;

            // If there is an error, the exception will be in the root of the payload.
            if (json.TryGetValue("exception", out exception))
            {
                // The error text becomes the message of a plain Exception, so callers see a
                // preview failure as an exception rather than an empty workbook.
                throw new Exception(exception.Value<string>());
            }

            // ToArray reads every sheet now, so a malformed sheet fails here rather than on a
            // later enumeration.
            return new PreviewWorkbook(json.Value<JArray>("Worksheets").Select(x => PreviewWorksheet.Read(x.Value<JObject>())).ToArray());
        }
    }
}
