using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.Data.Import
{
    /// <summary>
    /// Class to handle instantiation of the different import engines.
    /// </summary>
    public class ImportEngineFactory
    {
        /// <summary>
        /// Name of the XLSX importer.
        /// </summary>
        public static string XlsxEngine { get { return Xlsx; } }

        /// <summary>
        /// Name of the CSV importer.
        /// </summary>
        public static string CsvEngine { get { return Csv; } }

        /// <summary>
        /// Names of the available importers.
        /// </summary>
        public static string[] AvailableEngines
        {
            get
            {
                return new[] { Xlsx, Csv };
            }
        }

        /// <summary>
        /// Indicates whether or not the engine requires a file as data source, or some other kind of request for data.
        /// </summary>
        /// <param name="name">Name of the engine.</param>
        /// <returns>True if engine requires a file as input, false if it requires another source or no source at all.</returns>
        public static bool EngineRequiresFileInput(string name)
        {
            if (name == XlsxEngine) return true;
            if (name == CsvEngine) return true;
            else throw new ArgumentException("name");
        }

        /// <summary>
        /// Gets the array of valid file extensions for a certain engine.
        /// </summary>
        /// <param name="name">Name of the engine.</param>
        /// <returns>File extensions as are valid for the engine.</returns>
        public static IEnumerable<string> GetValidFileExtensions(string name)
        {
            if (name == XlsxEngine) return new[] { "xlsx", "xlsm" };
            if (name == CsvEngine) return new[] { "csv", "txt" };
            else throw new ArgumentException("name");
        }

        /// <summary>
        /// Gets a file filter string for an engine that can be passed to a dialog.
        /// </summary>
        /// <param name="name">Name of the engine.</param>
        /// <returns>File filter string.</returns>
        public static string GetEngineFileFilter(string name)
        {
            if (name == XlsxEngine) return GetFilterString("Excel 2007 files", GetValidFileExtensions(name));
            if (name == CsvEngine) return GetFilterString("CSV files", GetValidFileExtensions(name));
            else throw new ArgumentException("name");
        }

        /// <summary>
        /// Gets the preferred file extension of the import template data type for an engine.
        /// </summary>
        /// <param name="name">Name of the engine.</param>
        /// <returns>File extension of the import template data type for an engine.</returns>
        public static string GetEngineTemplateFileExtension(string name)
        {
            if (name == XlsxEngine) return ".xlsx";
            if (name == CsvEngine) return ".txt";
            else throw new ArgumentException("name");
        }

        /// <summary>
        /// Creates a new instance of the data importer by engine name.
        /// </summary>
        /// <param name="name">Name of the engine.</param>
        /// <param name="dataContext">Data context that is passed into importer.</param>
        /// <returns>An instance of an import engine.</returns>
        public static ImportEngine Create(string name, DataContext dataContext)
        {
            switch (name)
            {
                case "xlsx": return new Excel.ExcelImportEngine(dataContext);
                case "csv": return new CSV.CSVImportEngine(dataContext);
                default: throw new ArgumentException("name");
            }
        }

        /// <summary>
        /// Creates a filter string out of strings and extensions that can be passed to a dialog.
        /// </summary>
        /// <param name="baseInfo">Filter's name.</param>
        /// <param name="extensions">Extensions for filter.</param>
        /// <returns>Filter string.</returns>
        private static string GetFilterString(string baseInfo, IEnumerable<string> extensions)
        {
            var extensionInfo = extensions.Select(e => string.Format("*.{0}", e));
            var extensionArray = extensionInfo.ToArray();
            return string.Format("{0} ({1})|{2}", baseInfo, string.Join(", ", extensionArray), string.Join(";", extensionArray));
        }

        private static readonly string Xlsx = "xlsx";
        private static readonly string Csv = "csv";
    }
}
