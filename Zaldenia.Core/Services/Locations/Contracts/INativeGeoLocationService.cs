/*
 * Converts a location to geolocation data and back, both asynchronously.
 */
using System.Threading.Tasks;

namespace Zaldenia.Core.Services.Locations.Contracts
{
    public interface INativeGeoLocationService
    {
        Task<GeoLocationData> Get(BL.Location location);

        Task<BL.Location> Get(GeoLocationData data);
    }
}
