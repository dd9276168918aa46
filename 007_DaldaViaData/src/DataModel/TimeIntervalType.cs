/*
 * Interval sizes from Day to Year, numbered 0 through 4.
 */
namespace DaldaVia.Data.DataModel
{
    public enum TimeIntervalType
    {
        Day,
        Week,
        Month,
        Quarter,
        Year
    }
}
