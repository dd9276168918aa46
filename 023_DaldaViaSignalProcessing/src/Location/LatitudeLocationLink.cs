/*
 * Pairs two LatitudeLocation instances given to the constructor; both properties stay settable
 * afterwards.
 */
namespace DaldaVia.SignalProcessing.Location
{
    public class LatitudeLocationLink
    {
        public LatitudeLocationLink(LatitudeLocation location1, LatitudeLocation location2)
        {
            Location1 = location1;
            Location2 = location2;
        }

        public LatitudeLocation Location1 { get; set; }
        public LatitudeLocation Location2 { get; set; }
    }
}
