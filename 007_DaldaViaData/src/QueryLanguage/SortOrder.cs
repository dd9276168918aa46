/*
 * Sort order of a parsed order-by expression; the names are the TCQL keywords and are written
 * into the SQL as they are.
 */
namespace DaldaVia.Data.QueryLanguage
{
    internal enum SortOrder
    {
        Asc,
        Desc
    }
}
