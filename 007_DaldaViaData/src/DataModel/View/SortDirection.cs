/*
 * Sort order used by Group.SortDirection: ascending or descending.
 */
namespace DaldaVia.Data.DataModel.View
{
    public enum SortDirection
    {
        Ascending,
        Descending
    }
}
