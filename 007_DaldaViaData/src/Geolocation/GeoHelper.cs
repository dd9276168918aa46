/*
 * Distances on the earth's surface between two latitude/longitude pairs given in degrees.
 */
using System;

namespace DaldaVia.Data.Geolocation
{
    public static class GeoHelper
    {
        /// <summary>
        /// Mean earth radius in metres.
        /// </summary>
        private const double EarthRadius = 6371000.0;

        /// <summary>
        /// Great-circle distance in metres by the haversine formula.
        /// </summary>
        public static decimal DistanceHaversine(decimal latitude1, decimal longitude1, decimal latitude2, decimal longitude2)
        {
            double toRadians = Math.PI / 180.0;
            double lat1 = (double)latitude1 * toRadians;
            double lat2 = (double)latitude2 * toRadians;
            double deltaLatitude = lat2 - lat1;
            double deltaLongitude = ((double)longitude2 - (double)longitude1) * toRadians;

            double h = Math.Pow(Math.Sin(deltaLatitude / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(deltaLongitude / 2), 2);
            return (decimal)(EarthRadius * 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h)));
        }
    }
}
