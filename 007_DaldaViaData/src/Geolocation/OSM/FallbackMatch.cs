namespace DaldaVia.Data.Geolocation.OSM
{
	/// <summary>
	/// The result of a geocoding with fallback: the location found, the address that matched and the address asked for.
	/// </summary>
	public class FallbackMatch
	{
		public FallbackMatch(Location location, Address matchedAddress, Address originalAddress)
		{
			this.Location = location;
			this.MatchedAddress = matchedAddress;
			this.OriginalAddress = originalAddress;
		}

		public Location Location { get; private set; }

		public Address MatchedAddress { get; private set; }

		public Address OriginalAddress { get; private set; }
	}
}
