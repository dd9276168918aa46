namespace DaldaVia.Data.Geolocation.OSM
{
	/// <summary>
	/// A postal address to geocode; the copy constructor lets the fallback steps drop parts of it.
	/// </summary>
	public class Address
	{
		public Address()
		{
		}

		public Address(Address address)
		{
			this.Street = address.Street;
			this.City = address.City;
			this.Country = address.Country;
			this.Postalcode = address.Postalcode;
		}

		public string Street { get; set; }

		public string City { get; set; }

		public string Country { get; set; }

		public string Postalcode { get; set; }
	}
}
