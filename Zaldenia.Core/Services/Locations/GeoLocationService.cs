/*
 * Converts coordinates to address data and back, preferring an INativeGeoLocationService from the
 * MvvmCross container and falling back to the overridable GetServer methods when the native path
 * is disabled, unregistered or yields null. Each result is a GeoLocation pairing the input with
 * what was found.
 */
using Zaldenia.Core.BL;
using Zaldenia.Core.Services.Locations.Contracts;
using MvvmCross;

namespace Zaldenia.Core.Services.Locations
{
    public class GeoLocationService
    {
        public bool EnableNativeService { get; set; } = true;

        public async Task<GeoLocation> Get(Location location)
        {
            GeoLocationData data = null;
            if (EnableNativeService && HasNativeService)
                data = await NativeService.Get(location);
            if(data == null)
                data = await GetServer(location);
            return new GeoLocation { LatLon = location, Data = data };
        }

        public async Task<GeoLocation> Get()
        {
            // Reads the current position from LocationService first, then reverse-geocodes it
            // through Get(Location).
            var location = await Mvx.IoCProvider.Resolve<LocationService>().GetLocation(300, false);

            return await Get(location);
        }

        public async Task<GeoLocation> Get(GeoLocationData data)
        {
            Location location = null;
            if (EnableNativeService && HasNativeService)
                location = await NativeService.Get(data);
            if(location == null)
                location = await GetServer(data);
            return new GeoLocation { LatLon = location, Data = data };
        }

        /// <summary>
        /// Checked on every call, so a native service registered after construction is still used.
        /// </summary>
        bool HasNativeService => Mvx.IoCProvider.CanResolve<INativeGeoLocationService>();
        INativeGeoLocationService NativeService => Mvx.IoCProvider.Resolve<INativeGeoLocationService>();

        /// <summary>
        /// The base fallbacks return empty data and a zero Location; subclasses override them to
        /// query a server.
        /// </summary>
        protected virtual Task<GeoLocationData> GetServer(Location location) => Task.FromResult(new GeoLocationData());
        protected virtual Task<Location> GetServer(GeoLocationData data) => Task.FromResult(new Location(0, 0, 0, 0, 0));
    }
}
