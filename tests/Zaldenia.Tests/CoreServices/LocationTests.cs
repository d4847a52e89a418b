/*
 * Checks the GPS service and the location services built on it. The Start helper plays the
 * platform: it records each GpsRequestEventArgs and answers every start with the shared Dam fix on
 * a pool task. It answers permission requests after 100 ms from the given list in turn. The tests
 * cover a one-shot fix reaching the asking view model and then stopping the GPS, and the GPS
 * serving one view model at a time. They also cover LocationService and GeoLocationService against
 * placemarks added to Geocoding, and what happens when location permission is refused or asked for
 * again.
 */
using Microsoft.Maui.Devices.Sensors;
using MvvmCross;
using Zaldenia.Core;
using Zaldenia.Core.Common.Contracts;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;
using Zaldenia.Core.Services.Locations;
using Zaldenia.Core.ViewModels;
using Zaldenia.Core.ViewModels.Contracts;
using Xunit;
using Location = Zaldenia.Core.BL.Location;

namespace Zaldenia.Tests.CoreServices;

public class RideMapViewModel : ViewModel, ILocationViewModel
{
    /// <summary>
    /// Each fix passed to UpdateLocation is kept in arrival order.
    /// </summary>
    public List<Location> Updates { get; } = [];
    public Task UpdateLocation(Location location)
    {
        Updates.Add(location);
        return Task.CompletedTask;
    }
    void IViewModel.Navigate<TViewType, TViewModelType>(object parameter, object sourceType, object navigationActions) { }
}

public class LocationTests
{
    /// <summary>
    /// One shared instance, so Assert.Same proves the very object fed in is handed on, not an equal
    /// copy.
    /// </summary>
    private static readonly Location Dam = new(52.3731, 4.8926);

    /// <summary>Starts the app and plays the platform: the user grants or refuses each permission request in turn (the last answer stays), and each GPS start gets a fix, each a moment later.</summary>
    private static async Task<(IGpsService, List<GpsRequestEventArgs>)> Start(params PermissionType[] answers)
    {
        await TestSetup.Start();
        var gps = Mvx.IoCProvider.Resolve<IGpsService>();
        var requests = new List<GpsRequestEventArgs>();
        gps.OnRequest += (s, e) =>
        {
            requests.Add(e);
            if (e.Type != GpsType.Stopped)
                Task.Run(() => gps.DoLocationUpdate(Dam));
        };
        var answered = 0;
        Mvx.IoCProvider.Resolve<IInteractionsService>().OnInteractionRequest += (s, e) =>
        {
            // The index is clamped to the last answer: with Camera then Location, the first
            // request gets Camera and every later one gets Location.
            var answer = answers[Math.Min(answered++, answers.Length - 1)];
            // Only permission requests have a callback; the null-conditional call skips all other
            // requests.
            Task.Delay(100).ContinueWith(_ => (e as RequestPermissionEventArgs)?.Callback(answer));
        };
        return (gps, requests);
    }

    [Fact]
    public async Task A_gps_fix_reaches_the_view_model_that_asked()
    {
        var (gps, requests) = await Start(PermissionType.Location);
        var viewModel = new RideMapViewModel();

        gps.Start(viewModel, GpsType.Once, LocationAccuracy.Lower, 500);
        // Waits for two requests: the start and the Stopped sent after the single fix of a Once
        // start.
        await Wait.For(() => requests.Count == 2 ? requests : null);

        // The start passes type, view model, accuracy and interval on unchanged.
        Assert.Equal((GpsType.Once, viewModel, LocationAccuracy.Lower, 500), (requests[0].Type, requests[0].ViewModel, requests[0].Accuracy, requests[0].Interval));
        Assert.Same(Dam, gps.LastLocation);
        Assert.Same(Dam, viewModel.Updates.Single());
        Assert.Equal(GpsType.Stopped, requests[1].Type);
        Assert.False(gps.Started);
    }

    [Fact]
    public async Task The_gps_serves_one_view_model_at_a_time_and_takes_no_fix_when_stopped()
    {
        var (gps, requests) = await Start(PermissionType.Location);
        var (first, second) = (new RideMapViewModel(), new RideMapViewModel());

        gps.Start(first, GpsType.Geo);
        await Wait.For(() => first.Updates.FirstOrDefault());
        // While the first view model holds the GPS, a second start throws and a stop from the
        // second is ignored.
        Assert.Throws<InvalidOperationException>(() => gps.Start(second, GpsType.Geo));
        gps.Stop(second);
        Assert.True(gps.Started);
        // A fix fed by hand still reaches the first view model, making its second update.
        gps.DoLocationUpdate(new Location(1, 2));
        Assert.Equal(2, first.Updates.Count);

        gps.Stop(first);
        // Once stopped, a fix throws instead of being dropped.
        Assert.Throws<InvalidOperationException>(() => gps.DoLocationUpdate(Dam));
        // The failed start and the ignored stop raised no requests.
        Assert.Equal(new[] { GpsType.Geo, GpsType.Stopped }, requests.Select(r => r.Type));
    }

    [Fact]
    public async Task Location_services_give_the_place_of_the_device_once_it_may_be_located()
    {
        await Start(PermissionType.Location);
        // Geocoding.Places is shared state, so it is cleared in finally.
        Geocoding.Places.Add(new Placemark { Location = new(52.3731, 4.8926), Thoroughfare = "Dam", SubThoroughfare = "1", PostalCode = "1012", Locality = "Amsterdam", CountryName = "Nederland" });
        Geocoding.Places.Add(new Placemark { Location = new(51.9225, 4.4792), Locality = "Rotterdam" });
        try
        {
            var locations = Mvx.IoCProvider.Resolve<LocationService>();
            Assert.Same(Dam, await locations.GetLocation());
            Assert.True(locations.HasPermission);
            Assert.Equal("Amsterdam", await locations.GetLocationName());

            // The street is the thoroughfare and sub-thoroughfare joined by a space.
            var address = (await Mvx.IoCProvider.Resolve<GeoLocationService>().Get()).ToAddress();
            Assert.Equal(("Dam 1", "1012", "Amsterdam", "Nederland", Dam.Lat), (address.Street, address.Zip, address.City, address.Country, address.Lat));

            // A city alone is looked up among the placemarks to get its coordinates.
            var rotterdam = await Mvx.IoCProvider.Resolve<GeoLocationService>().Get(new GeoLocationData { City = "Rotterdam" });
            Assert.Equal((51.9225, 4.4792), (rotterdam.LatLon.Lat, rotterdam.LatLon.Lon));
        }
        finally
        {
            Geocoding.Places.Clear();
        }
    }

    [Fact]
    public async Task Asking_again_for_the_location_waits_for_the_new_answer_and_keeps_the_running_gps()
    {
        var (gps, _) = await Start(PermissionType.Camera, PermissionType.Location);
        var locations = Mvx.IoCProvider.Resolve<LocationService>();
        // The first answer grants only Camera, so there is no location.
        Assert.Null(await locations.GetLocation());

        // Forcing the request asks again, gets Location this time and returns the fix.
        Assert.Same(Dam, await locations.GetLocation(forcePermission: true));
        var again = locations.GetLocation(0, forcePermission: true);
        await Task.Delay(300);
        // After the wait the GPS is still running; the hand-fed fix is what the pending call
        // returns.
        Assert.True(gps.Started);
        gps.DoLocationUpdate(Dam);
        Assert.Same(Dam, await again);
        Assert.True(locations.HasPermission);
    }

    [Fact]
    public async Task Without_the_location_permission_there_is_no_location_and_no_gps()
    {
        var (gps, requests) = await Start(PermissionType.Camera);
        var locations = Mvx.IoCProvider.Resolve<LocationService>();

        // Without Location granted, no location is returned and no GPS start reaches the platform.
        Assert.Null(await locations.GetLocation());

        Assert.False(locations.HasPermission);
        Assert.False(gps.Started);
        Assert.Empty(requests);
        // An unknown city gives coordinates 0, 0 and does not throw.
        var unknown = await Mvx.IoCProvider.Resolve<GeoLocationService>().Get(new GeoLocationData { City = "Atlantis" });
        Assert.Equal((0, 0), (unknown.LatLon.Lat, unknown.LatLon.Lon));
    }
}
