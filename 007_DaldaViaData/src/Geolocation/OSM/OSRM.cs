using System;
using System.Net;
using System.Globalization;
using Newtonsoft.Json.Linq;
using DaldaVia.Common;

namespace DaldaVia.Data.Geolocation.OSM
{
	/// <summary>
	/// Provides access to Open Street RouteRest (http://project-osrm.org/).
	/// </summary>
	public class OSRM
	{
		/// <summary>
		/// Create a new OSRM with the specified url base.
		/// </summary>
		/// <param name="osrmBaseUri">The url base (host + path) of the OSRM Service.</param>
		public OSRM(string osrmBaseUri)
		{
			if (string.IsNullOrWhiteSpace(osrmBaseUri))
				throw new ArgumentNullException("osrmBaseUri");
			this.OSRMBaseUri = osrmBaseUri;
		}

		/// <summary>
		/// Gets or sets the user agent to use when making requests to the Open Street OSRM Service.
		/// </summary>
		/// <remarks>
		/// Open Street Maps requires a user agent to be set.
		/// </remarks>
		public string UserAgent { get; set; }

		/// <summary>
		/// Gets the route between the 2 points.
		/// </summary>
		/// <returns>The route</returns>
		/// <param name="latitude1">The latitude of the first point.</param>
		/// <param name="longitude1">The longitude of the first point.</param>
		/// <param name="latitude2">The latitude of the second point.</param>
		/// <param name="longitude2">The longitude of the second point.</param>
		public Route GetRoute(decimal latitude1, decimal longitude1, decimal latitude2, decimal longitude2)
		{
			try
			{
				// Coordinates are formatted with the invariant culture so a decimal comma never
				// reaches the query string. The base URI is appended as is, so it must end with a
				// separator.
				var uri = string.Format("{4}viaroute?loc={0},{1}&loc={2},{3}", latitude1.ToString(CultureInfo.InvariantCulture), longitude1.ToString(CultureInfo.InvariantCulture), latitude2.ToString(CultureInfo.InvariantCulture), longitude2.ToString(CultureInfo.InvariantCulture), this.OSRMBaseUri);
				using (var webClient = this.GetWebClient())
				{
					// Any network, parse or missing-member failure here lands in the catch below,
					// so callers never see an exception.
					dynamic response = JObject.Parse(webClient.DownloadString(uri));
					// Status 0 is the only value treated as success; any other value is logged
					// along with its status_message.
					if (response.status.Value == 0)
					{   
							var result = new Route();
							result.Time = response.route_summary.total_time.Value;
							result.Distance = response.route_summary.total_distance.Value;
							result.IsSuccess = true;
							return result;
						
					}
					else
					{
						Logger.Write(LogLevel.Error, "Unexpected route result: {0} {1}", response.status.Value, response.status_message.Value);
					}

					// Failures always return the shared NoMatch instance, so callers must test
					// IsSuccess rather than reading Distance or Time.
					return Route.NoMatch;
				}
			}
			catch (Exception exception)
			{
				Logger.Write(LogLevel.Error, exception, "Error while looking up route.");
			}
			return Route.NoMatch;
		}

		/// <summary>
		/// Callers own the returned client and must dispose it; the user agent header is sent only
		/// when one is configured.
		/// </summary>
		WebClient GetWebClient()
		{
			var client = new WebClient();
			if (!string.IsNullOrWhiteSpace(this.UserAgent))
			{
				client.Headers.Add("user-agent", this.UserAgent);
			}

			return client;
		}

		string OSRMBaseUri
		{
			get;
			set;
		}
	}

}
