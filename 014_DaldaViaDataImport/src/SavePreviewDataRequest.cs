/*
 * Pairs a source provider name with a preview workbook so both can be sent as one JSON object,
 * with the workbook nested under the PreviewWorkbook property through PreviewWorkbook.Write and
 * Read.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DaldaVia.Data.Import
{
    public class SavePreviewDataRequest
    {
        public SavePreviewDataRequest(string sourceProvider, PreviewWorkbook previewWorkbook)
        {
            this.SourceProvider = sourceProvider;
            this.PreviewWorkbook = previewWorkbook;
        }

        public string SourceProvider { get; private set; }

        public PreviewWorkbook PreviewWorkbook { get; private set; }

        public static void Write(JsonWriter writer, SavePreviewDataRequest previewDataRequest)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("SourceProvider");
            writer.WriteValue(previewDataRequest.SourceProvider);

            writer.WritePropertyName("PreviewWorkbook");
            PreviewWorkbook.Write(writer, previewDataRequest.PreviewWorkbook);

            writer.WriteEndObject();
        }

        public static SavePreviewDataRequest Read(JObject reader)
        {
            // The workbook is read first, so an exception entry inside it throws before
            // SourceProvider is looked at. The parameter is a parsed JObject despite its name.
            var previewWorkbook = PreviewWorkbook.Read(reader.Value<JObject>("PreviewWorkbook"));
            return new SavePreviewDataRequest(reader.Value<string>("SourceProvider"), previewWorkbook);
        }
    }
}
