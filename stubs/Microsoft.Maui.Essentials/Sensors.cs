// Stand-in for Microsoft.Maui.Devices.Sensors (Essentials): the stand-in device's geocoder knows the places it is told, and no others.
namespace Microsoft.Maui.Devices.Sensors
{
    public class Location(double latitude, double longitude)
    {
        public double Latitude { get; } = latitude;
        public double Longitude { get; } = longitude;
    }

    public class Placemark
    {
        public Location Location { get; set; }
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
        public string PostalCode { get; set; }
        public string Locality { get; set; }
        public string CountryName { get; set; }
    }

    /// <summary>
    /// Returns all known places however far away, ranked by squared degree differences.
    /// </summary>
    public static class Geocoding
    {
        /// <summary>The places the device's geocoder knows; whoever plays the device tells it places.</summary>
        public static List<Placemark> Places { get; } = [];

        /// <summary>The known places, nearest first.</summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) =>
            Task.FromResult<IEnumerable<Placemark>>(Places.OrderBy(p => Math.Pow(p.Location.Latitude - latitude, 2) + Math.Pow(p.Location.Longitude - longitude, 2)).ToArray());

        /// <summary>The locations of the known places whose town the address names.</summary>
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address) =>
            Task.FromResult<IEnumerable<Location>>(Places.Where(p => !string.IsNullOrEmpty(p.Locality) && address.Contains(p.Locality, StringComparison.OrdinalIgnoreCase)).Select(p => p.Location).ToArray());
    }
}
