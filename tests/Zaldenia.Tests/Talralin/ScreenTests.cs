/*
 * Tests screens as the device renders them: the GPX filter dialogs, the month-wheel calendar
 * filters and the paged linked-account library. Each test navigates to a view model and waits for
 * its dialog or activity. It reads the rendered tree as text lines such as CheckBox "Favourites"
 * [x], and taps or swipes by visible text. It then checks what the view model hands back, through
 * a CloseCompletionSource, through ApplyFilter on GpxListViewModel, or through the number of items
 * loaded.
 */
using System.Globalization;
using Xunit;
using Zaldenia.Android.Lists.Mvx;
using Zaldenia.Talralin.Android.Screens.GpxFiles;
using Zaldenia.Talralin.Android.UI.Views.DatePicker;
using Zaldenia.Talralin.Core.SAL.Inputs;
using Zaldenia.Talralin.Core.ViewModels;
using Zaldenia.Talralin.Core.ViewModels.Contracts;
using Zaldenia.Talralin.Core.ViewModels.Filters;
using Zaldenia.Talralin.Core.ViewModels.GpxFiles;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.Shared.BL;
using static Zaldenia.Tests.Talralin.TalralinDevice;

namespace Zaldenia.Tests.Talralin;

/// <summary>A GPX list as the app's library screens would be: it opens the filter and takes what it applies.</summary>
public class GpxListViewModel : AppViewModel, IRideFilterViewModel<GpxFile, GpxFilesFilterInput>
{
    /// <summary>
    /// Stays null until a filter dialog applies; the test waits on it becoming non-null.
    /// </summary>
    public BaseFilterViewModel<GpxFile, GpxFilesFilterInput> Applied { get; private set; }
    public bool ShouldApplyFilter => true;
    /// <summary>
    /// Keeps the applied filter view model so the test can build its input afterwards.
    /// </summary>
    public void ApplyFilter(BaseFilterViewModel<GpxFile, GpxFilesFilterInput> filter) => Applied = filter;
}

public class ScreenTests
{
    [Fact]
    public async Task The_gpx_filter_dialog_toggles_clears_and_hands_its_filter_back()
    {
        await using var app = await TalralinDevice.Start();
        var device = app.Device;
        // A fresh completion source lets the test await the filter input that Apply returns.
        var overview = new GpxFilesOverviewFilterViewModel { CloseCompletionSource = new() };
        await Navigation.Navigate(overview);

        var screen = await Wait.For(() => device.Dialogs.Count == 1 ? device.Screen() : null);
        // Every option starts unchecked.
        foreach (var shown in new[] { "TextView \"Filter\"", "AppButton \"Clear filter\"", "ImageView [icon_close_dialog]", "CheckBox \"Favourites\" [ ]", "CheckBox \"Public\" [ ]", "CheckBox \"100 km or longer\" [ ]", "AppButton \"Apply\"" })
            Assert.Contains(shown, screen);
        Assert.True(device.Tap("Favourites"));
        Assert.True(device.Tap("100 km or longer"));
        Assert.Contains("CheckBox \"Favourites\" [x]", device.Screen());
        // Clear filter unchecks every box, so no [x] remains on screen.
        Assert.True(device.Tap("Clear filter"));
        Assert.DoesNotContain("[x]", device.Screen());
        // With only "Shorter than 100 km" ticked, the input carries MaxDistance 100 and leaves the
        // other fields null.
        Assert.True(device.Tap("Shorter than 100 km"));
        Assert.True(device.Tap("Apply"));

        var input = (GpxFilesFilterInput)await overview.CloseCompletionSource.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal((null, null, null, 100d), (input.OnlyFavorites, input.OnlyPublic, input.MinDistance, input.MaxDistance));
        await Wait.For(() => device.Dialogs.Count == 0 ? device : null);

        var list = new GpxListViewModel();
        var publicFilter = new GpxFilesPublicFilterViewModel();
        // Opened with the list as parameter, this variant leaves out the Public box, and its Apply
        // goes to list.ApplyFilter instead of a completion source.
        await Navigation.Navigate<IRideFilterViewModel<GpxFile, GpxFilesFilterInput>>(publicFilter, list);
        screen = await Wait.For(() => device.Dialogs.Count == 1 ? device.Screen() : null);
        Assert.DoesNotContain("\"Public\"", screen);
        Assert.True(device.Tap("Favourites"));
        Assert.True(device.Tap("Apply"));
        await Wait.For(() => list.Applied);
        Assert.True(list.Applied.CreateFilterInput().OnlyFavorites);

        // The favourites variant leaves out the Favourites box; the close icon dismisses it.
        await Navigation.Navigate(new GpxFilesFavoritesFilterViewModel());
        screen = await Wait.For(() => device.Dialogs.Count == 1 ? device.Screen() : null);
        Assert.DoesNotContain("\"Favourites\"", screen);
        Assert.True(device.Tap("icon_close_dialog"));
        await Wait.For(() => device.Dialogs.Count == 0 ? device : null);
    }

    [Fact]
    public async Task The_calendar_filters_turn_a_wheel_of_months_and_hand_the_month_back()
    {
        await using var app = await TalralinDevice.Start();
        var device = app.Device;
        // First day of the current UTC month; every month on the wheel is counted from it.
        var first = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1);
        var poi = new PoiCalendarFilterViewModel { CloseCompletionSource = new() };
        // Opens the POI calendar with the month two ahead as the preselected one.
        await Navigation.Navigate(poi, first.AddMonths(2));

        var wheel = await Wait.For(() => device.Find(v => v is NumberPicker<DateTime>) as NumberPicker<DateTime>);
        Assert.Contains("TextView \"CHOOSE A MONTH\"", device.Screen());
        // The wheel holds 24 months: the current one and the 23 that follow.
        Assert.Equal(Enumerable.Range(0, 24).Select(first.AddMonths), wheel.Items);
        var month = first.AddMonths(2).ToString("MMMM yyyy", CultureInfo.GetCultureInfo("en"));
        // The second visible row shows the preselected month, formatted in English as "MMMM yyyy".
        Assert.Equal(month, ((global::Android.Widget.TextView)wheel.GetChildAt(1)).Text);

        // Swiping that row up by a third of the wheel's height moves the selection one month on,
        // to first plus 3. SelectedDate changes at once, before Apply.
        device.Swipe(device.Find(v => v is global::Android.Widget.TextView t && t.Text == month), 0, -wheel.Height / 3f);
        Assert.Equal(first.AddMonths(3), poi.SelectedDate);
        Assert.True(device.Tap("Apply"));
        Assert.Equal(first.AddMonths(3), await poi.CloseCompletionSource.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        await Wait.For(() => device.Dialogs.Count == 0 ? device : null);

        // Opened without a date, the ride calendar shows the current month. Apply returns
        // DateTime.Today, not the first of the month.
        var rides = new RideCalendarFilterViewModel { CloseCompletionSource = new() };
        await Navigation.Navigate(rides);
        await Wait.For(() => device.Dialogs.Count == 1 ? device : null);
        Assert.Contains("\"" + first.ToString("MMMM yyyy", CultureInfo.GetCultureInfo("en")) + "\"", device.Screen());
        Assert.True(device.Tap("Apply"));
        Assert.Equal(DateTime.Today, await rides.CloseCompletionSource.Task.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public async Task The_linked_account_library_loads_a_page_at_a_time_as_it_scrolls()
    {
        await using var app = await TalralinDevice.Start();
        var device = app.Device;
        await Navigation.Navigate<LinkedAccountLibraryViewModel, LinkedAccountType>(LinkedAccountType.Strava);
        var library = await Wait.For(() => device.Current as LinkedAccountLibraryActivity);
        // The first page brings 20 items, and the test waits until they are rendered.
        await Wait.For(() => library.ViewModel.Items?.Count == 20 && device.Screen().Contains("TextView \"Lake loop 1\"") ? library : null);
        Assert.Contains("TextView \"Strava\"", device.Screen());

        var list = (BaseRecyclerView)device.Find(v => v is BaseRecyclerView);
        // Each 500-pixel swipe loads one more page: 40 items, then 45. The wait also covers
        // IsLoading turning false before the next swipe.
        foreach (var count in new[] { 40, 45 })
        {
            device.Swipe(list, 0, -500);
            await Wait.For(() => library.ViewModel.Items.Count == count && !library.ViewModel.Items.IsLoading ? library : null);
        }
        // A long swipe reaches the end of the list, where the last item is rendered.
        device.Swipe(list, 0, -5000);
        await Wait.For(() => device.Screen().Contains("TextView \"Windmill tour 5\"") ? device : null);
        device.Back();

        await Navigation.Navigate<LinkedAccountLibraryViewModel, LinkedAccountType>(LinkedAccountType.RWGPS);
        library = await Wait.For(() => device.Current as LinkedAccountLibraryActivity);
        await Wait.For(() => library.ViewModel.Items != null ? library : null);
        Assert.Contains("TextView \"Ride with GPS\"", device.Screen());
        // The RWGPS library finishes loading with an empty list, so the recycler view has no
        // children.
        Assert.Equal(0, ((BaseRecyclerView)device.Find(v => v is BaseRecyclerView)).ChildCount);
    }
}
