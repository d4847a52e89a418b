// Stand-in for Microsoft.Maui.Devices.Sensors (Essentials): the stand-in device has no geocoder, so it finds no places.
namespace Microsoft.Maui.Devices.Sensors
{
    public class Location(double latitude, double longitude)
    {
        public double Latitude { get; } = latitude;
        public double Longitude { get; } = longitude;
    }

    public class Placemark
    {
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
        public string PostalCode { get; set; }
        public string Locality { get; set; }
        public string CountryName { get; set; }
    }

    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) => Task.FromResult(Enumerable.Empty<Placemark>());

        public static Task<IEnumerable<Location>> GetLocationsAsync(string address) => Task.FromResult(Enumerable.Empty<Location>());
    }
}
