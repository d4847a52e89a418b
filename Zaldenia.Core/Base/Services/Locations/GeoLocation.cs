/*
 * Pairs coordinates with address data and resolves one from the other. GeoLocationService first
 * tries a native INativeGeoLocationService from the MvvmCross IoC container, when one is
 * registered and EnableNativeService is true. When that yields null, it falls back to the virtual
 * GetServer methods. By default these return an empty GeoLocationData or a Location built from
 * zeros, so subclasses supply a real lookup.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Zaldenia.Core.Base.BL;
using Zaldenia.Core.Base.Services.Locations.Contracts;
using Zaldenia.Core.BL;
using MvvmCross;

namespace Zaldenia.Core.Base.Services.Locations
{
    public class GeoLocation
    {
        public Location LatLon { get; set; }
        public GeoLocationData Data { get; set; }

        public Address ToAddress()
        {
            // A missing LatLon gives coordinates 0, 0 instead of an exception. Missing Data leaves
            // every address field null.
            return new Address(LatLon?.Lat ?? 0, LatLon?.Lon ?? 0)
            {
                City = Data?.City,
                Zip = Data?.Zip,
                Street = Data?.Street,
                Country = Data?.Country,
            };
        }
    }

    public class GeoLocationData
    {
        public string Street { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// Null parts become empty strings in the concatenation, and runs of two or more spaces
        /// collapse to one. For example, Street "Main 1", a null Zip, City "X" and an empty Country
        /// give "Main 1  X " before trimming, and "Main 1 X" after.
        /// </summary>
        public string AddressString => Regex.Replace((Street + " " + Zip + " " + City + " " + Country).Trim(), " {2,}", " ");
    }

    public class GeoLocationService
    {
        public async Task<GeoLocation> Get(Location location)
        {
            GeoLocationData data = null;
            // HasNativeService is checked first, so Resolve is only called when a native service
            // is registered. A null native result falls through to GetServer.
            if (EnableNativeService && HasNativeService)
                data = await NativeService.Get(location);
            if (data == null)
                data = await GetServer(location);
            return new GeoLocation
            {
                LatLon = location,
                Data = data
            };
        }

        public async Task<GeoLocation> Get()
        {
            // Uses LocationService.GetLocation with its defaults. That can return null (for
            // example, when permission is denied), and the null is passed on to the lookup.
            var loc = await Mvx.IoCProvider.Resolve<LocationService>().GetLocation();
            return await Get(loc);
        }

        public async Task<GeoLocation> Get(GeoLocationData data)
        {
            Location loc = null;
            if (EnableNativeService && HasNativeService)
                loc = await NativeService.Get(data);
            if (loc == null)
                loc = await GetServer(data);
            // The given data is kept as is. Only the coordinates come from the lookup.
            return new GeoLocation
            {
                LatLon = loc,
                Data = data
            };
        }

        private bool HasNativeService => Mvx.IoCProvider.CanResolve<INativeGeoLocationService>();
        public bool EnableNativeService { get; set; } = true;
        private INativeGeoLocationService NativeService => Mvx.IoCProvider.Resolve<INativeGeoLocationService>();

        protected virtual Task<GeoLocationData> GetServer(Location location) => Task.FromResult(new GeoLocationData());
        protected virtual Task<Location> GetServer(GeoLocationData data) => Task.FromResult(new Location(0, 0, 0, 0, 0));
    }
}
