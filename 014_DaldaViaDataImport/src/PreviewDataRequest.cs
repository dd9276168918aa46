/*
 * Holds a request to preview source data: the raw bytes, how many samples to take, a source
 * provider name, header row positions keyed by name, and a fallback header row number. Write
 * streams the request as JSON, and Read rebuilds it from a parsed JObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace DaldaVia.Data.Import
{
    public class PreviewDataRequest
    {
        public PreviewDataRequest(byte[] sourceData, int sampleSize, string sourceProvider, Dictionary<string, int> headerRowPositions, int defaultHeaderRowNumber)
        {
            this.SourceData = sourceData;
            this.SampleSize = sampleSize;
            this.SourceProvider = sourceProvider;
            this.HeaderRowPositions = headerRowPositions;
            this.DefaultHeaderRowNumber = defaultHeaderRowNumber;
        }

        public byte[] SourceData { get; private set; }

        public int SampleSize { get; private set; }

        public string SourceProvider { get; private set; }

        public Dictionary<string, int> HeaderRowPositions { get; private set; }

        public int DefaultHeaderRowNumber { get; private set; }

        public static void Write(JsonWriter writer, PreviewDataRequest previewDataRequest)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("SourceData");
            // JsonWriter writes a byte array as a base64 string, and Read turns it back with
            // Convert.FromBase64String.
            writer.WriteValue(previewDataRequest.SourceData);

            writer.WritePropertyName("SampleSize");
            writer.WriteValue(previewDataRequest.SampleSize);

            writer.WritePropertyName("SourceProvider");
            writer.WriteValue(previewDataRequest.SourceProvider);

            // The dictionary is written under the name HeaderRowNumbers, not HeaderRowPositions,
            // and Read looks for that same name. It is written only when it is non-null.
            if (previewDataRequest.HeaderRowPositions != null)
            {
                writer.WritePropertyName("HeaderRowNumbers");
                writer.WriteStartObject();

                foreach (var pair in previewDataRequest.HeaderRowPositions)
                {
                    writer.WritePropertyName(pair.Key);
                    writer.WriteValue(pair.Value);
                }

                writer.WriteEndObject();
            }

            writer.WritePropertyName("DefaultHeaderRowNumber");
            writer.WriteValue(previewDataRequest.DefaultHeaderRowNumber);

            writer.WriteEndObject();
        }

        public static PreviewDataRequest Read(JObject requestJson)
        {
            // SourceData must be present and hold valid base64, or Convert.FromBase64String
            // throws.
            var sourceData = Convert.FromBase64String(requestJson.Value<string>("SourceData"));

            // Integers are read as long and narrowed to int when the request is built below.
            long sampleSize = requestJson.Value<long>("SampleSize");
            string sourceProvider = requestJson.Value<string>("SourceProvider");
            JObject headerRowNumbers = requestJson.Value<JObject>("HeaderRowNumbers");
            long defaultHeaderRowNumber = requestJson.Value<long>("DefaultHeaderRowNumber");

            // An absent HeaderRowNumbers object yields an empty dictionary. A request written with
            // null positions therefore reads back with an empty dictionary rather than null.
            var headerRowPositionDict = new Dictionary<string, int>();

            if (headerRowNumbers != null)
            {
                foreach (var p in headerRowNumbers.Properties())
                {
                    headerRowPositionDict.Add(p.Name, (int)p.Value.Value<long>());
                }
            }

            return new PreviewDataRequest(sourceData, (int)sampleSize, sourceProvider, headerRowPositionDict, (int)defaultHeaderRowNumber);
        }
    }
}
