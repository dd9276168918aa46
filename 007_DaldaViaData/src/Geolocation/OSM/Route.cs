namespace DaldaVia.Data.Geolocation.OSM
{
	/// <summary>
	/// Represents a the route from one location to the other.
	/// </summary>
	public class Route
	{
		public decimal Distance{get;set;}

		public decimal Time{get; set;}

		public bool IsSuccess {get; set;}

		public Route()
		{
		}

		/// <summary>
		/// Shared failure result; Distance and Time stay 0, so do not change its properties.
		/// </summary>
		public static readonly Route NoMatch = new Route(){IsSuccess = false};

	}
}
