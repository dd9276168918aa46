/*
 * Describes one column of a source sheet for previewing: its name, some sample cell values and an
 * optional .NET type. Write emits the column as a JSON object, and Read rebuilds it from a parsed
 * JObject. PreviewWorksheet calls both for each column it holds, and the two text properties
 * format the samples for display.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Common;

namespace DaldaVia.Data.Import
{
    public class PreviewColumn
    {
        public PreviewColumn(string name, IEnumerable<string> sampleValues, Type typeHint)
        {
            this.Name = name;
            // A null sample list becomes an empty array, so SampleValues is never null after
            // construction.
            this.SampleValues = sampleValues ?? new string[] { };
            this.TypeHint = typeHint;
        }

        public PreviewColumn(string name, IEnumerable<string> sampleValues)
            : this(name, sampleValues, null)
        {
        }

        public string Name { get; private set; }

        public System.Collections.Generic.IEnumerable<string> SampleValues { get; private set; }

        public Type TypeHint { get; private set; }

        public string Description
        {
            get
            {
                if (this.SampleValues != null && !this.SampleValues.IsEmpty())
                {
                    // Only the first sample is shown. For the name "Age" and samples "42", "17",
                    // this gives "Age ( 42 )".
                    return this.Name + " ( " + this.SampleValues.First() + " )";
                }
                else
                {
                    return this.Name;
                }
            }
        }

        public string AllSampleValues
        {
            get
            {
                if (this.SampleValues != null && !this.SampleValues.IsEmpty())
                {
                    // Joins the samples with a bare comma and no spaces, so the same samples give
                    // "42,17".
                    return String.Join(",", this.SampleValues);
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public static void Write(JsonWriter writer, PreviewColumn column)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("Name");
            writer.WriteValue(column.Name);

            if (column.TypeHint != null)
            {
                writer.WritePropertyName("TypeHint");
                // Only the type's full name is written, without its assembly. The whole property
                // is left out when there is no hint.
                writer.WriteValue(column.TypeHint.FullName);
            }

            writer.WritePropertyName("SampleValues");
            writer.WriteStartArray();

            if (column.SampleValues != null)
            {
                foreach (var sampleValue in column.SampleValues)
                {
                    writer.WriteValue(sampleValue);
                }
            }

            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        public static PreviewColumn Read(JObject json)
        {
            string name = json.Value<string>("Name");
            string typeHint = json.Value<string>("TypeHint");
            // The SampleValues array must be present. Write always emits it, even when it is
            // empty.
            string[] sampleValues = json.Value<JArray>("SampleValues").Select(x => x.Value<string>()).ToArray();
            Type type = null;

            if (!string.IsNullOrEmpty(typeHint))
            {
                // Type.GetType with a name that is not assembly-qualified finds only types in the
                // calling assembly or mscorlib and returns null otherwise. A hint like
                // System.Int32 therefore comes back, but others may read back as null.
                type = Type.GetType(typeHint);
            }

            return new PreviewColumn(name, sampleValues, type);
        }
    }
}
