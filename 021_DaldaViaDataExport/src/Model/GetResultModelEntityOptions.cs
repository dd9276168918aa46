/*
 * Holds optional defaults for a result entity's name and column formats; nullable ints allow size,
 * precision and scale to stay unset.
 */
namespace DaldaVia.Data.Export.Model {
    public class GetResultModelEntityOptions {
        public string ResultEntityName { get; set; }
        public string DefaultNumericFormatPattern { get; set; }
        public int? DefaultTextStorageSize { get; set; }
        public string DefaultDateTimeFormatPattern { get; set; }
        public int? DefaultNumericPrecision { get; set; }
        public int? DefaultNumericScale { get; set; }
    }
}
