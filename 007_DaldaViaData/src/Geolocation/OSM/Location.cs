using System;

namespace DaldaVia.Data.Geolocation.OSM
{
	/// <summary>
	/// Represents a location on earth with all the details OSM returns.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("{Class} {Type} {Radius}")]
	public class Location
	{
		/// <summary>
		/// Properties are only assigned here, apart from Radius, which code in this assembly may
		/// still change after construction.
		/// </summary>
		public Location(decimal latitude, decimal longitude, decimal radius, string type, string className)
		{
			this.Latitude=latitude;
			this.Longitude=longitude;
			this.Radius=radius;
			this.Type=type;
			this.Class=className;
		}

		/// <summary>
		/// One million meters; used as the radius of NoMatch so that a failed lookup reads as
		/// maximally inaccurate.
		/// </summary>
		public static readonly decimal MaxRadius=new decimal(1000000);
		/// <summary>
		/// Shared instance returned when nothing is found; latitude and longitude 0 carry no
		/// meaning, so check Radius or compare by reference.
		/// </summary>
		public static readonly Location NoMatch=new Location(0, 0, MaxRadius, string.Empty, string.Empty);

		/// <summary>
		/// Gets the location's latitude.
		/// </summary>
		public decimal Latitude { get; private set; }

		/// <summary>
		/// Gets the location's longitude.
		/// </summary>
		public decimal Longitude { get; private set; }

		/// <summary>
		/// Gets the radius specifying how accurate the location is.
		/// Value is in meters.
		/// </summary>
		public decimal Radius { get; internal set; }

		/// <summary>
		/// Gets the Open Street Map location type of this location.
		/// </summary>
		public string Type { get; private set; }

		/// <summary>
		/// Gets the Open Street Map location class of this location.
		/// </summary>
		public string Class { get; private set; }

	}
}
