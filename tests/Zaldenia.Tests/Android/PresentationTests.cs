/*
 * Tests the view presenter: which Android container each kind of view model ends up in, and what
 * closing it does. Navigation goes through the Zaldenia navigation service and is checked on the
 * StandInDevice (current activity, activity list, dialogs) and on fragment managers, container
 * ids, tab selection and pager adapters. Most tests run on TestAndroidApplication and start from
 * Home; the flyout test uses FlyoutAndroidApplication so the flyout presenter is in use.
 */
using Android.App;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using MvvmCross.Presenters.Hints;
using MvvmCross;
using Zaldenia.Android.Base.Mvx.Common;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.Base.Mvx.Views;
using Zaldenia.Core.Services;
using Xunit;

namespace Zaldenia.Tests.Android;

public class PresentationTests
{
    /// <summary>
    /// Resolved anew on each access, so it always reaches the container of the app the running test
    /// started.
    /// </summary>
    private static IZaldeniaNavigationService Navigation => Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();

    [Fact]
    public async Task Activities_fragments_tabs_and_dialogs_are_shown_for_view_models_and_closed()
    {
        var (device, home) = await AndroidDevice.Start<TestAndroidApplication>();

        Assert.True(await Navigation.Navigate<DetailViewModel>());
        var detail = Assert.IsType<DetailActivity>(device.Current);
        // Closing the detail view model finishes its activity and Home is current again.
        Assert.True(await Navigation.Close(detail.ViewModel));
        Assert.Same(home, device.Current);

        Assert.True(await Navigation.Navigate<NoteViewModel>());
        var note = Assert.IsType<NoteFragment>(Assert.Single(home.SupportFragmentManager.Fragments));
        // The note's view is the first child of Home's content frame.
        Assert.Same(note.View, home.FindViewById<FrameLayout>(HomeActivity.ContentId).GetChildAt(0));
        Assert.True(await Navigation.Close(note.ViewModel));
        Assert.Empty(home.SupportFragmentManager.Fragments);

        Assert.True(await Navigation.Navigate<TabOneViewModel>());
        Assert.True(await Navigation.Navigate<TabTwoViewModel>());
        var tabs = home.FindViewById<FrameLayout>("tab_content".Id());
        // Two tabs are open, but the tab content frame holds one child view.
        Assert.Equal(1, tabs.ChildCount);
        // Selecting item 1 hides the first tab's fragment and shows the second.
        home.Tabs.SelectedItemId = 1;
        var (one, two) = (home.SupportFragmentManager.Fragments.OfType<TabOneFragment>().Single(), home.SupportFragmentManager.Fragments.OfType<TabTwoFragment>().Single());
        Assert.Equal((true, false), (one.IsHidden, two.IsHidden));
        Assert.Contains("TabTwoFragment", device.Screen());
        Assert.True(await Navigation.Close(two.ViewModel));
        // Closing the selected tab shows the remaining one again and selects index 0.
        Assert.Equal((false, 0), (one.IsHidden, home.Tabs.SelectedItemId));
        Assert.DoesNotContain(two, home.SupportFragmentManager.Fragments);

        Assert.True(await Navigation.Navigate<ConfirmViewModel>());
        var dialog = Assert.Single(device.Dialogs);
        Assert.Contains("\"Sure?\"", device.Screen());
        Assert.True(await Navigation.Close(home.SupportFragmentManager.Fragments.OfType<ConfirmDialog>().Single().ViewModel));
        // Closing the dialog's view model dismisses the dialog.
        Assert.False(dialog.IsShowing);
    }

    [Fact]
    public async Task Tabs_and_pages_hosted_in_a_fragment_are_shown_switched_and_closed_there()
    {
        var (_, home) = await AndroidDevice.Start<TestAndroidApplication>();
        Assert.True(await Navigation.Navigate<GarageViewModel>());
        var garage = home.SupportFragmentManager.Fragments.OfType<GarageFragment>().Single();

        Assert.True(await Navigation.Navigate<BikeViewModel>());
        Assert.True(await Navigation.Navigate<WheelViewModel>());
        // The tabs go into GarageFragment's own content frame, not Home's.
        Assert.Equal(GarageFragment.TabContentId, home.SupportFragmentManager.Fragments.OfType<BikeFragment>().Single().ContainerId);
        Assert.False(garage.IsHidden);
        // The page hint selects WheelFragment's tab, index 1, in the garage tab bar.
        Assert.True(await Navigation.ChangePresentation(new MvxPagePresentationHint(typeof(WheelViewModel))));
        Assert.Equal(1, garage.View.FindViewById<ZaldeniaBottomNavigationView>(GarageFragment.TabBarId).SelectedItemId);

        Assert.True(await Navigation.Navigate<RouteViewModel>());
        Assert.True(await Navigation.Navigate<ClimbViewModel>());
        Assert.True(await Navigation.Close(Navigation.GetViewModels<ClimbViewModel>().Single()));
        // Closing one of the two pages leaves one page in the pager's adapter.
        Assert.Equal(1, garage.View.FindViewById<ViewPager>(GarageFragment.PagerId).Adapter.Count);
    }

    [Fact]
    public async Task Closing_down_to_the_home_finishes_the_activities_above_it_and_says_so()
    {
        var (device, home) = await AndroidDevice.Start<TestAndroidApplication>();
        Assert.True(await Navigation.Navigate<DetailViewModel>());
        Assert.True(await Navigation.Navigate<RideViewModel>());

        // Closing down to Home finishes the Detail and Ride activities above it and drops their
        // view models.
        Assert.True(await Navigation.Close<HomeViewModel>());
        Assert.Same(home, device.Current);
        Assert.Null(Navigation.GetViewModel<DetailViewModel>());
    }

    [Fact]
    public async Task Clearing_the_stack_starts_the_next_activity_in_a_new_task()
    {
        var (device, home) = await AndroidDevice.Start<TestAndroidApplication>();
        Assert.True(await Navigation.Navigate<DetailViewModel>());

        // The old task is cleared first, and the continuation runs on the new Home, so the note
        // fragment appears there.
        await Navigation.ClearStackAndContinueWith(() => Navigation.Navigate<NoteViewModel>());

        var newHome = Assert.IsType<HomeActivity>(Assert.Single(device.Activities));
        Assert.NotSame(home, newHome);
        // The old Home is destroyed, and only the new HomeActivity remains in the device's list.
        Assert.True(home.IsDestroyed);
        Assert.IsType<NoteFragment>(Assert.Single(newHome.SupportFragmentManager.Fragments));
    }

    [Fact]
    public async Task The_flyout_presenter_puts_left_main_and_right_view_models_in_their_containers()
    {
        await AndroidDevice.Start<FlyoutAndroidApplication>();
        // Start's tuple is discarded here, so the device is taken from Application.Device instead.
        var device = (StandInDevice)Application.Device;
        Assert.True(await Navigation.Navigate<FlyoutHostViewModel>());
        var flyout = Assert.IsType<FlyoutActivity>(device.Current);

        Assert.True(await Navigation.Navigate<MenuViewModel>());
        Assert.True(await Navigation.Navigate<FilterViewModel>());
        // The left pane is opened before the main page is navigated to, and the last check expects
        // showing the main page to close it.
        flyout.FragmentView.AnimateLeft();
        Assert.True(await Navigation.Navigate<PageViewModel>());

        FragmentManager fragments = flyout.SupportFragmentManager;
        Assert.Equal(Constants.FLYOUT_LEFT_VIEW.Id(), fragments.Fragments.OfType<MenuFragment>().Single().ContainerId);
        Assert.Equal(Constants.FLYOUT_MAIN_VIEW.Id(), fragments.Fragments.OfType<PageFragment>().Single().ContainerId);
        Assert.Equal(Constants.FLYOUT_RIGHT_VIEW.Id(), fragments.Fragments.OfType<FilterFragment>().Single().ContainerId);
        Assert.False(flyout.FragmentView.LeftVisible);
    }
}
