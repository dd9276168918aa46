// Stand-in for Telerik's map and chart types the parts use: geographic locations and the pan/zoom bar.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
    public struct Location
    {
        public static readonly Location Empty = new Location(double.NaN, double.NaN);

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public static bool operator ==(Location a, Location b) => a.Latitude.Equals(b.Latitude) && a.Longitude.Equals(b.Longitude);

        public static bool operator !=(Location a, Location b) => !(a == b);

        public override bool Equals(object obj) => obj is Location other && this == other;

        public override int GetHashCode() => Latitude.GetHashCode() ^ Longitude.GetHashCode();
    }

    public struct LocationRect
    {
        public LocationRect(Location northwest, Location southeast)
        {
            Northwest = northwest;
            Southeast = southeast;
        }

        public Location Northwest { get; set; }

        public Location Southeast { get; set; }
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public class PanZoomBar : Control { }
}
