namespace DaldaVia.UI.Common
{
	/// <summary>
	/// Defines the visible area of the calendar
	/// </summary>
	public enum CalendarViewMode
	{
		/// <summary>
		/// Explicit values keep the numbers fixed even if members are reordered.
		/// </summary>
		Day = 0, 
		WorkWeek = 1,
		Week = 2,
		Month = 3
	}
}
