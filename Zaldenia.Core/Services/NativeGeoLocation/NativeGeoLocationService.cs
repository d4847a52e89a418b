/*
 * Geocodes in both directions with the .NET MAUI Geocoding API, converting the first placemark or
 * location found. Reverse lookups retry on exceptions and never return null, while forward lookups
 * return null when there is no match or on error, which GeoLocationService takes as its cue to use
 * the server fallback.
 */
using Contracts = Zaldenia.Core.Services.Locations.Contracts;
using Zaldenia.Core.Services.Locations;
using Microsoft.Maui.Devices.Sensors;
using Location = Zaldenia.Core.BL.Location;

namespace Zaldenia.Core.Services.NativeGeoLocation
{
    public class NativeGeoLocationService : Locations.Contracts.INativeGeoLocationService
    {
        public Task<GeoLocationData> Get(Location location) => DoGet(location);

        /// <summary>
        /// retryCount starts at 0 and rises to 3, so there are up to four attempts 100 ms apart;
        /// after the last failure the error is tracked and blank strings are returned.
        /// </summary>
        private async Task<GeoLocationData> DoGet(Location location, int retryCount = 0)
        {
            try
            {
                var placemark = (await Geocoding.GetPlacemarksAsync(location.Lat, location.Lon))?.FirstOrDefault();

                // With no placemark, Street becomes a single space because both parts format as
                // empty, while the other fields become empty strings.
                return new GeoLocationData
                {
                    Street = $"{placemark?.Thoroughfare} {placemark?.SubThoroughfare}",
                    Zip = placemark?.PostalCode ?? "",
                    City = placemark?.Locality ?? "",
                    Country = placemark?.CountryName ?? ""
                };
            }
            catch (Exception e)
            {
                if (retryCount < 3)
                {
                    await Task.Delay(100);
                    return await DoGet(location, ++retryCount);
                }
                Modules.AppCenter?.TrackError(e);
                return new GeoLocationData { Street = "", Zip = "", City = "", Country = "" };
            }
        }

        public async Task<Location> Get(GeoLocationData data)
        {
            try
            {
                var location = (await Geocoding.GetLocationsAsync(data.AddressString))?.FirstOrDefault();

                if (location == null)
                    return null;

                return new Location(location.Latitude, location.Longitude);
            }
            catch (Exception e)
            {
                Modules.AppCenter?.TrackError(e);
                return null;
            }
        }
    }
}
