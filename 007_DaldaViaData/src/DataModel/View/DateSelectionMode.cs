namespace DaldaVia.Data.DataModel.View
{
    /// <summary>What a date field lets the user pick.</summary>
    public enum DateSelectionMode
    {
        Date,
        Day,
        Week,
        Month,
        Year
    }
}
