/*
 * Turns an Address into coordinates by querying a Nominatim-style HTTP endpoint and parsing its
 * JSON array of places into Location objects. TryGetLocations builds the query URL, either as one
 * free-text q parameter or as separate structured fields, and turns any failure into a logged
 * error and whatever results were parsed so far. GetCoordinatesWithFallback repeats that lookup
 * with less and less specific copies of the address until a non-railway result is found.
 * UserAgent, when set, is sent with every request through GetWebClient.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using DaldaVia.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DaldaVia.Data.Geolocation.OSM
{
    public class Geocoder
    {
        /// <summary>
        /// Matches only a string that starts with at least one non-digit and contains a digit,
        /// capturing the text before the first digit; "Hauptstraße 12a" captures "Hauptstraße ",
        /// while "12 Main St" does not match at all.
        /// </summary>
        private static readonly Regex StripNumberExpression = new Regex("^([^0-9]+)[0-9]+.*$", RegexOptions.Compiled);

        private static readonly String Postcode = "postcode";
        private static readonly String Railway = "railway";

        /// <summary>
        /// Postcode results whose computed radius is below MinimumPostcodeRadius are widened to
        /// PostcodeDefaultRadius, in the same unit that GeoHelper.DistanceHaversine returns.
        /// </summary>
        private static readonly Decimal MinimumPostcodeRadius = 100M;
        private static readonly Decimal PostcodeDefaultRadius = 5000M;

        /// <summary>
        /// German country names mapped to two-letter codes for the countrycodes restriction; the
        /// lookup uses the default case-sensitive comparer, so any other spelling leaves the query
        /// unrestricted.
        /// </summary>
        private static readonly Dictionary<String, String> KnownCountries = new Dictionary<string, string>
        {
            {"Österreich", "AT"},
            {"Deutschland", "DE"},
            {"Kroatien", "HR"},
            {"Polen", "PL"},
            {"Slowakei", "SK"},
            {"Tschechien", "CZ"},
            {"Ungarn", "HU"}
        };

        /// <summary>
        /// Whitespace or empty URIs are rejected too, not just null. The default MaxItems of 10 is
        /// only used by the fallback lookups.
        /// </summary>
        public Geocoder(string nominatimBaseUri)
        {
            if (string.IsNullOrWhiteSpace(nominatimBaseUri))
            {
                throw new ArgumentNullException("nominatimBaseUri");
            }
            this.NominatimBaseUri = nominatimBaseUri;
            this.MaxItems = 10;
            this.IncludeDetails = true;
        }

        public String UserAgent { get; set; }

        internal Int32 MaxItems { get; set; }

        internal Boolean IncludeDetails { get; set; }

        private String NominatimBaseUri { get; set; }

        /// <summary>
        /// Asks for a single result; on no result or a swallowed error, location is set to
        /// Location.NoMatch and false is returned.
        /// </summary>
        public Boolean TryGetLocation(Address address, out Location location)
        {
            var loc = TryGetLocations(address, 1).SingleOrDefault();
            if (loc != null)
            {
                location = loc;
                return true;
            }
            location = Location.NoMatch;
            return false;
        }

        public List<Location> TryGetLocations(Address address, Int32 maxItems, bool alternativeQuery = false)
        {
            var result = new List<Location>();
            try
            {
                var urlBuilder = new StringBuilder();
                // The base URI is prefixed as-is, so it must already end in a form where
                // "format=..." continues a valid query string, for example with a trailing "?".
                urlBuilder.AppendFormat("{0}" + "format=json&limit={1}", this.NominatimBaseUri, maxItems);

                string countryCode;
                // A null country skips the dictionary lookup, which would otherwise throw.
                if (address.Country != null && KnownCountries.TryGetValue(address.Country, out countryCode))
                {
                    urlBuilder.AppendFormat("&countrycodes={0}", countryCode);
                } else {
                    Logger.Write(LogLevel.Debug, "Country code for '{0}' not known. Unrestricted query.", address.Country);
                }

                // The structured form sends each field as its own parameter; the default form
                // joins street, postcode, city and country, in that order and leaving out blank
                // fields, into one free-text q value.
                if (alternativeQuery)
                {
                    if (!string.IsNullOrWhiteSpace(address.Street))
                    {
                        urlBuilder.AppendFormat("&street={0}", HttpUtility.UrlEncode(address.Street));
                    }
                    if (!string.IsNullOrWhiteSpace(address.Postalcode))
                    {
                        urlBuilder.AppendFormat("&postalcode={0}", HttpUtility.UrlEncode(address.Postalcode));
                    }
                    if (!string.IsNullOrWhiteSpace(address.City))
                    {
                        urlBuilder.AppendFormat("&city={0}", HttpUtility.UrlEncode(address.City));
                    }
                    if (!string.IsNullOrWhiteSpace(address.Country))
                    {
                        urlBuilder.AppendFormat("&country={0}", HttpUtility.UrlEncode(address.Country));
                    }
                }
                else
                {
                    var parts = new List<String>();
                    if (!string.IsNullOrWhiteSpace(address.Street))
                    {
                        parts.Add(HttpUtility.UrlEncode(address.Street));
                    }
                    if (!string.IsNullOrWhiteSpace(address.Postalcode))
                    {
                        parts.Add(HttpUtility.UrlEncode(address.Postalcode));
                    }
                    if (!string.IsNullOrWhiteSpace(address.City))
                    {
                        parts.Add(HttpUtility.UrlEncode(address.City));
                    }
                    if (!string.IsNullOrWhiteSpace(address.Country))
                    {
                        parts.Add(HttpUtility.UrlEncode(address.Country));
                    }

                    urlBuilder.AppendFormat("&q={0}", string.Join(", ", parts));
                }

                using (var client = GetWebClient())
                {
                    var response = client.DownloadString(urlBuilder.ToString());
                    var npaArray = JArray.Parse(response);
                    foreach (dynamic placeResult in npaArray)
                    {
                        // Each place is expected to carry a four-element boundingbox in the order
                        // south, north, west, east, plus lat and lon, all as strings; invariant
                        // culture makes "48.2" parse the same whatever the machine locale is.
                        var south = decimal.Parse(placeResult.boundingbox[0].Value, CultureInfo.InvariantCulture);
                        var north = decimal.Parse(placeResult.boundingbox[1].Value, CultureInfo.InvariantCulture);
                        var west = decimal.Parse(placeResult.boundingbox[2].Value, CultureInfo.InvariantCulture);
                        var east = decimal.Parse(placeResult.boundingbox[3].Value, CultureInfo.InvariantCulture);
                        var latitude = decimal.Parse(placeResult["lat"].Value, CultureInfo.InvariantCulture);
                        var longitude = decimal.Parse(placeResult["lon"].Value, CultureInfo.InvariantCulture);
                        // Half the haversine distance from the south-west to the north-east
                        // corner, that is, half the box diagonal, serves as the match radius.
                        var radius = GeoHelper.DistanceHaversine(south, west, north, east) / 2.0M;
                        var type = placeResult["type"].Value;
                        var cat = placeResult["class"].Value;

                        result.Add(new Location(latitude, longitude, radius, type, cat));
                    }
                }
            }
            catch (Exception ex)
            {
                // Network, JSON and missing-field errors all land here, so callers cannot tell a
                // failure from an empty answer, and items added before the error are still
                // returned.
                Logger.Write(LogLevel.Err, ex, "Error while resolving location.");
            }
            return result;
        }

        /// <summary>
        /// City, Country and Postalcode are required; without them the result is NoMatch with an
        /// empty Address. Attempts run from most to least specific: full address, then without
        /// city, then street number stripped, then stripped with no city, then no street, then
        /// postcode and country only. The first success wins and is returned with the address that
        /// produced it.
        /// </summary>
        public FallbackMatch GetCoordinatesWithFallback(Address address)
        {
            var fallbackAddress = new Address();
            if (string.IsNullOrWhiteSpace(address.City) || string.IsNullOrWhiteSpace(address.Country) || string.IsNullOrWhiteSpace(address.Postalcode))
            {
                return new FallbackMatch(Location.NoMatch, fallbackAddress, address);
            }

            Location location;
            if (TryGetFallbackLocation(address, out location))
            {
                return new FallbackMatch(location, address, address);
            }

            if (!string.IsNullOrWhiteSpace(address.Street))
            {
                fallbackAddress = new Address(address) { City = null };
                if (TryGetFallbackLocation(fallbackAddress, out location))
                {
                    return new FallbackMatch(location, fallbackAddress, address);
                }
                fallbackAddress = new Address(address) { Street = StripNumber(address.Street) };
                if (TryGetFallbackLocation(fallbackAddress, out   location))
                {
                    return new FallbackMatch(location, fallbackAddress, address);
                }

                fallbackAddress = new Address(address) { Street = StripNumber(address.Street), City = null };
                if (TryGetFallbackLocation(fallbackAddress, out location))
                {
                    return new FallbackMatch(location, fallbackAddress, address);
                }

                fallbackAddress = new Address(address) { Street = null };
                if (TryGetFallbackLocation(fallbackAddress, out location))
                {
                    return new FallbackMatch(location, fallbackAddress, address);
                }
            }

            // This is also the only attempt after the full address when the street is blank.
            fallbackAddress = new Address(address) { Street = null, City = null };
            if (TryGetFallbackLocation(fallbackAddress, out location))
            {
                return new FallbackMatch(location, fallbackAddress, address);
            }

            // The returned fallback address is the last one tried, holding only postcode and
            // country.
            return new FallbackMatch(Location.NoMatch, fallbackAddress, address);
        }

        private static string StripNumber(string street)
        {
            var match = StripNumberExpression.Match(street);
            if (match.Success)
            {
                // Group 1 has exactly one capture; trimming removes the space that was in front of
                // the house number.
                return match.Groups[1].Captures[0].Value.Trim();
            }
            return street;
        }

        /// <summary>
        /// Looks at up to MaxItems results and takes the first whose class is not "railway".
        /// </summary>
        private bool TryGetFallbackLocation(Address address, out Location location)
        {
            var locations = TryGetLocations(address, this.MaxItems);

            location = locations
                .FirstOrDefault(l => l.Class != Railway);

            if (location != null)
            {
                // This changes the Location object that came from TryGetLocations; a postcode with
                // a tiny box, such as radius 20, becomes 5000.
                if (location.Type == Postcode && location.Radius < MinimumPostcodeRadius)
                {
                    location.Radius = PostcodeDefaultRadius;
                }
                return true;
            }
            location = Location.NoMatch;
            return false;
        }

        /// <summary>
        /// The caller owns the returned client and must dispose it, as TryGetLocations does with a
        /// using block.
        /// </summary>
        private WebClient GetWebClient()
        {
            var client = new WebClient();
            if (!string.IsNullOrWhiteSpace(this.UserAgent))
            {
                client.Headers.Add("user-agent", this.UserAgent);
            }
            return client;
        }
    }
}
