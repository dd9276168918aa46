/*
 * Loads one day of location history from a JSON file into LatitudeLocation objects and offers
 * static helpers that measure great-circle distance and thin out location lists.
 * LoadLocationsFromFile converts timestamps to local time, drops duplicate timestamps and items
 * without an integral accuracy, and fills Distance and Accuracy in the units chosen by the
 * constructor's isMetric flag. RemoveItemsWithLowDistance returns a new condensed list, while
 * RemoveItemsWithLowAccuracy edits the given list in place; both take their own isMetric argument
 * and compare against CalculateDistance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using DaldaVia.Common;
using Telerik.Windows.Controls.Map;

namespace DaldaVia.SignalProcessing.Location
{
    public class LatitudeDataProvider
    {
        /// <summary>
        /// Kilometres per mile; distances are divided by it when isMetric is false.
        /// </summary>
        private static double milesToKmFactor = 1.609344;
        /// <summary>
        /// Metres per foot; accuracies are divided by it when isMetric is false, so 30 becomes
        /// about 98.4.
        /// </summary>
        private static double footToMeterFactor = 0.3048;
        /// <summary>
        /// Chooses the output units of LoadLocationsFromFile: kilometres and metres when true,
        /// miles and feet when false.
        /// </summary>
        private bool isMetric = true;
        /// <summary>
        /// Unix epoch with unspecified kind; ToLocalTime treats such a value as UTC, so loaded
        /// timestamps are read as UTC instants.
        /// </summary>
        static DateTime locationBeginTime = new DateTime(1970, 1, 1);

        /// <summary>
        /// Constructor of LatitudeDataProvider.
        /// </summary>
        public LatitudeDataProvider(bool isMetric)
        {
            this.isMetric = isMetric;
        }

        /// <summary>
        /// Translates two locations to an approximate distance. 
        /// </summary>
        /// <param name="location1">first location</param>
        /// <param name="location2">second location</param>
        /// <returns>distance</returns>
        public static double CalculateDistance(Telerik.Windows.Controls.Map.Location location1, Telerik.Windows.Controls.Map.Location location2, bool isMetric)
        {
            // If either point is Location.Empty the result is 0, which LoadLocationsFromFile
            // relies on to give its first point a distance of 0.
            if (location1 != Telerik.Windows.Controls.Map.Location.Empty
                && location2 != Telerik.Windows.Controls.Map.Location.Empty)
            {
                double rad = Math.PI / 180.0;

                double lat1 = (location1.Latitude * rad);
                double lat2 = (location2.Latitude * rad);

                double delta_long = ((location2.Longitude - location1.Longitude) * rad);

                // Haversine formula: h is the squared half-chord on the unit sphere and g_cir the
                // central angle in radians. For example, points one degree of latitude apart give
                // g_cir ≈ 0.01745, so about 111.1 km or 69.0 miles.
                double h = (Math.Pow(Math.Sin((lat2 - lat1) / 2), 2) + Math.Pow(Math.Sin(delta_long / 2), 2)
                                * Math.Cos(lat1) * Math.Cos(lat2));

                double g_cir = 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));

                // average radius of the sphere ~ 6367 km
                double d = (6367 * g_cir);
                return d / (isMetric ? 1 : milesToKmFactor);
            }
            return 0;
        }

		/// <summary>
		/// This method removes unnecessary locations based ona distance criteria. Increases performance when dealing with data.
		/// Only one out of many locations will be used, if the distance is under a certain limit.
		/// </summary>
		/// <param name="locations">List of Locations the unnecessary ones are based upon.</param>
        /// <param name="condenseDistance">the minimum distance overlap condensing is calculated</param>
		public static List<LatitudeLocation> RemoveItemsWithLowDistance(List<LatitudeLocation> locations, double condenseDistance, bool isMetric)
		{
			// Keeps the first location and each one farther than condenseDistance from the last
			// kept one. After a run of skipped close points, the last skipped point is also kept
			// so that the end of the stay survives. With condenseDistance 0.1, the sequence A,
			// then B at 0.05 and C at 0.08 from A, then D at 0.5 from A, gives A, C, D. Null or
			// empty input returns an empty list.
			List<LatitudeLocation> result = new List<LatitudeLocation>();
			if (locations != null && locations.Count > 0)
			{
				LatitudeLocation previous = null;
                LatitudeLocation previousCandidate = null;
                double currentDistance;
                bool condensed = false;
				foreach(LatitudeLocation location in locations)
				{
					currentDistance = LatitudeDataProvider.CalculateDistance(location.Location, previous == null ? Telerik.Windows.Controls.Map.Location.Empty : previous.Location, isMetric);
					// previous location should be sufficiently far
					if (previous == null)
					{
						// With no reference point, the first location is forced past any finite
						// condenseDistance and kept.
						currentDistance = double.MaxValue;
					}
					if (currentDistance > condenseDistance)
					{
                        if (condensed)
                        {
                            result.Add(previousCandidate);
                        }
						result.Add(location);
						previous = location;
						condensed = false;
					}
                    else
                    {
                        condensed = true;
                    }
                    previousCandidate = location;
				}
                // Reference comparison: appends the final input location when it was condensed
                // away and so is not already last.
                if (result.Count > 0 && previousCandidate != result.Last())
                {
                    result.Add(previousCandidate);
                }
			}
			return result;
		}

        /// <summary>
        /// This method filters out the locations which accuracy is not sufficient.
        /// </summary>
        /// <param name="locations">All locations.</param>
        /// <param name="startIndex">The start index in the list of locations.</param>
        /// <param name="condenseDistance">the minimum distance overlap condensing is calculated</param>
        /// <param name="condenseInterval">the minimum distance in time overlap condensing is calculated</param>
        public static void RemoveItemsWithLowAccuracy(List<LatitudeLocation> locations, int startIndex, double condenseDistance, double condenseInterval, bool isMetric)
        {
            // Scans triples i, i+1, i+2 and drops the middle one when the outer two are at most
            // condenseInterval seconds apart (seconds since midnight, see EventTimeTicks), both
            // have an accuracy, the middle has none or a larger value than both, and the outer two
            // lie closer than condenseDistance.
            int i = startIndex;
            for (; i < locations.Count() - 2; ++i)
            {
                // The same object at i and i+1 also ends the scan, so that duplicate at i+1 is
                // removed below.
                if (locations[i] == locations[i + 1])
                {
                    break;
                }

                if (locations[i + 2].EventTimeTicks - locations[i].EventTimeTicks <= condenseInterval)
                {
                    if (locations[i].Accuracy != null && locations[i + 2].Accuracy != null)
                    {
                        if (locations[i + 1].Accuracy == null || (locations[i].Accuracy.Value < locations[i + 1].Accuracy.Value && locations[i + 2].Accuracy.Value < locations[i + 1].Accuracy.Value))
                        {
                            if (CalculateDistance(locations[i].Location, locations[i + 2].Location, isMetric) < condenseDistance)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // An index still inside the range means a break found a point to drop. Restarting one
            // step back rechecks the triple that now spans the gap. Lists with fewer than three
            // items stay unchanged.
            if (i < locations.Count() - 2)
            {
                locations.RemoveAt(i + 1);
                RemoveItemsWithLowAccuracy(locations, Math.Max(i - 1, 0), condenseDistance, condenseInterval, isMetric);
            }
        }

        public List<LatitudeLocation> LoadLocations(DateTime day, System.Threading.CancellationToken cancellationToken)
        {
            return null;
        }

        /// <summary>
        /// Loads all locations for one day from file system.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="day"></param>
        public List<LatitudeLocation> LoadLocationsFromFile(string path, DateTime day)
        {
            // Returns an empty list when path holds no history-yyyy-MM-dd.json for the day, when
            // reading fails (logged as FATAL) or when no item qualifies. Only the first matching
            // file is read.
            List<LatitudeLocation> locations = new List<LatitudeLocation>();
            string[] files = Directory.GetFiles(path, $"history-{day.ToString("yyyy-MM-dd")}.json");
            if (files.Count() > 0)
            {
                JToken data = null;
                try
                {
                    // json-file contains in root object another json object which .NET stream reader can handle, therefor custom file reader is used.
                    using (StreamReader reader = File.OpenText(files[0]))
                    {
                        data = JToken.ReadFrom(new JsonTextReader(reader));
                    }                    
                }
                catch(Exception e)
                {
                    Logger.Write(LogLevel.FATAL, e, "Could not read latitude locations from file.");
                }

                if (data != null)
                {
                    Telerik.Windows.Controls.Map.Location previousLocation = Telerik.Windows.Controls.Map.Location.Empty;
                    IEnumerable<JToken> items = data.Root.SelectToken("data").SelectToken("items");
                    // Items are grouped by timestampMs, read as milliseconds since the epoch with
                    // the invariant culture, and the first item of each group is kept, so
                    // duplicate timestamps collapse to one location before processing in ascending
                    // time order.
                    Dictionary<DateTime, JToken> locationsByProperties = items.GroupBy(
                        i => locationBeginTime.AddMilliseconds(double.Parse(((JValue)i.SelectToken("timestampMs")).Value.ToString(), CultureInfo.InvariantCulture))) // milliseconds since 1970
                        .ToDictionary(g => g.Key, g => g.First());
                    foreach (KeyValuePair<DateTime, JToken> locationKeyValuePair in locationsByProperties.OrderBy(i => i.Key))
                    {
                        JToken oAccuracy = locationKeyValuePair.Value.SelectToken("accuracy");
                        if (oAccuracy != null)
                        {
                            // Items without accuracy, or whose accuracy is not held as a 64-bit
                            // integer (Json.NET's type for integral JSON numbers), are skipped.
                            long? accuracy = ((JValue)oAccuracy).Value as long?;
                            if (accuracy != null)
                            {
                                DateTime EventTime = locationKeyValuePair.Key.ToLocalTime();
                                // Latitude and longitude are unboxed directly to double, so they
                                // must be stored as floating-point JSON numbers.
                                Telerik.Windows.Controls.Map.Location currentLocation = new Telerik.Windows.Controls.Map.Location(
                                    (double)((JValue)locationKeyValuePair.Value.SelectToken("latitude")).Value,
                                    (double)((JValue)locationKeyValuePair.Value.SelectToken("longitude")).Value);
                                // Distance is measured from the first accepted location of the
                                // day, because previousLocation is set only once; that first
                                // location itself gets 0.
                                LatitudeLocation newLoc = new LatitudeLocation
                                {
                                    EventTime = EventTime,
                                    Location = currentLocation,
                                    Distance = CalculateDistance(currentLocation, previousLocation, this.isMetric),
                                    Accuracy = accuracy / (isMetric ? 1 : footToMeterFactor)
                                };
                                locations.Add(newLoc);
                                if (previousLocation == Telerik.Windows.Controls.Map.Location.Empty)
                                {
                                    previousLocation = currentLocation;
                                }
                            }
                        }
                    }
                }
            }
            return locations;
        }

        public void DeleteLocation(string id)
        {
        }
    }
}
