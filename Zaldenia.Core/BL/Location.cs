/*
 * A latitude and longitude pair, both settable after construction.
 */
namespace Zaldenia.Core.BL
{
    /// <summary>A point on the earth.</summary>
    public class Location
    {
        /// <summary>
        /// Passes zero for accuracy, altitude and speed.
        /// </summary>
        public Location(double lat, double lon) : this(lat, lon, 0, 0, 0)
        {
        }

        public Location(double lat, double lon, double accuracy, double altitude, double speed)
        {
            Lat = lat;
            Lon = lon;
        }

        public double Lat { get; set; }
        public double Lon { get; set; }
    }
}
