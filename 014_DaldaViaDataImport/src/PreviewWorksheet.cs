/*
 * Names one worksheet and holds its preview columns. It writes them as a JSON object with a
 * Columns array and reads them back through PreviewColumn.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.Data.Import
{
    public class PreviewWorksheet
    {
        public PreviewWorksheet(string name, IEnumerable<PreviewColumn> columns)
        {
            this.Name = name;
            this.Columns = columns;
        }

        public string Name { get; private set; }

        public IEnumerable<PreviewColumn> Columns { get; private set; }

        /// <summary>
        /// Sorts by column name with the default string comparer. The ordering is rebuilt on each
        /// enumeration and leaves Columns in its original order.
        /// </summary>
        public IEnumerable<PreviewColumn> ColumnsSorted => this.Columns.OrderBy(x => x.Name);

        public static void Write(JsonWriter writer, PreviewWorksheet worksheet)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("Name");
            writer.WriteValue(worksheet.Name);

            writer.WritePropertyName("Columns");
            writer.WriteStartArray();

            foreach (var column in worksheet.Columns)
            {
                PreviewColumn.Write(writer, column);
            }

            writer.WriteEndArray();
            writer.WriteEndObject();
        }

        public static PreviewWorksheet Read(JObject json)
        {
            // Reads both Name and a Columns array. The columns are built all at once with ToArray,
            // so a bad column fails here.
            return new PreviewWorksheet(json.Value<string>("Name"), json.Value<JArray>("Columns").Select(x => PreviewColumn.Read(x.Value<JObject>())).ToArray());
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
