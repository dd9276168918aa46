// Stand-in for LumenWorks' CsvReader: reads delimited records one at a time, handing the parsing to CsvHelper.
using System;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : IDisposable
    {
        private readonly CsvParser parser;
        private readonly string[] headers;
        private string[] record;

        /// <summary>
        /// With <paramref name="hasHeaders"/> the first record names the fields and is not returned.
        /// </summary>
        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            this.parser = new CsvParser(reader, new Configuration { Delimiter = delimiter.ToString(), BadDataFound = null });
            this.headers = hasHeaders ? this.parser.Read() ?? new string[0] : new string[0];
            this.CurrentRecordIndex = -1;
        }

        /// <summary>
        /// Index of the current record, counted from 0 after the header; -1 before the first.
        /// </summary>
        public long CurrentRecordIndex { get; private set; }

        public string this[int field]
        {
            get { return this.record[field]; }
        }

        public string[] GetFieldHeaders()
        {
            return this.headers;
        }

        /// <summary>
        /// The index of the field with this header, or -1.
        /// </summary>
        public int GetFieldIndex(string header)
        {
            return Array.IndexOf(this.headers, header);
        }

        public bool ReadNextRecord()
        {
            this.record = this.parser.Read();
            if (this.record == null)
            {
                return false;
            }

            this.CurrentRecordIndex++;
            return true;
        }

        public void Dispose()
        {
            this.parser.Dispose();
        }
    }
}
