/*
 * Pairs coordinates with address data; ToAddress builds an Address, using 0 for missing
 * coordinates and null for missing address fields.
 */
using Zaldenia.Core.BL;

namespace Zaldenia.Core.Services.Locations
{
    public class GeoLocation
    {
        public Location LatLon { get; set; }
        public GeoLocationData Data { get; set; }

        public Address ToAddress() => new Address(LatLon?.Lat ?? 0, LatLon?.Lon ?? 0)
        {
            City = Data?.City,
            Zip = Data?.Zip,
            Street = Data?.Street,
            Country = Data?.Country
        };
    }
}
