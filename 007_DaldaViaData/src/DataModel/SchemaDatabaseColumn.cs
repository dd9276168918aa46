/*
 * Two schema column names; default value is PropertyLengthPrecision, zero.
 */
namespace DaldaVia.Data.DataModel
{
    public enum SchemaDatabaseColumn
    {
        PropertyLengthPrecision,
        PropertyScale
    }
}
