/*
 * Direction of an order-by expression.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
