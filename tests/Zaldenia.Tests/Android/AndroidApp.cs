/*
 * Builds the app under test the way an Android app is put together: a core app whose assembly is
 * this test assembly, plus a setup and an Application class for the default presenter and another
 * pair for the flyout presenter. Most view model classes are empty and exist so that each
 * presentation kind has a view to show: activities, a fragment in Home's content frame, a dialog,
 * Home's tabs, flyout panes, and tabs and pager pages hosted in GarageFragment. Views are built in
 * code, so the container ids and resource names used here must match the ones named in the
 * presentation attributes and in TabFragment. AndroidDevice.Start ties it together by launching
 * the splash on a new StandInDevice and returning once HomeActivity is current.
 */
using System.Reflection;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using Zaldenia.Android.Base.Abstractions.Modules.Biometrics;
using BiometricType = Zaldenia.Android.Base.Abstractions.Modules.Biometrics.BiometricType;
using Zaldenia.Android.Base.Mvx.Attributes;
using Zaldenia.Android.Base.Mvx.Common;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Android.Base.Mvx.Dialogs;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.Base.Mvx.Flyout;
using Zaldenia.Android.Base.Mvx.Lifecycle;
using Zaldenia.Android.Base.Mvx.ViewPresenters;
using Zaldenia.Android.Base.Mvx.Views;
using Zaldenia.Android.UI;
using Zaldenia.Core;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.ViewModels;

namespace Zaldenia.Tests.Android;

/// <summary>The app as an Android app builds it: a core app, a setup on BaseSetup and an [Application] on BaseApplication.</summary>
[TestCoreConfiguration]
public class AndroidCoreApp : Zaldenia.Core.BaseApplication<AndroidSplashViewModel, Translation>
{
    /// <summary>
    /// No modules are listed here; TestAndroidApplication.LoadModules supplies the module the tests
    /// need.
    /// </summary>
    protected override Type[] GetModuleTypes() => [];
    /// <summary>
    /// The core assembly is this test assembly, which is where the view models below are found.
    /// </summary>
    protected override Assembly GetCoreAssembly() => typeof(AndroidCoreApp).Assembly;
    public override bool ShouldLoadLocalTranslations => true;
}

/// <summary>
/// Uses BaseSetup's own presenter, which shows the activities, fragments, tabs and dialogs below.
/// </summary>
public class TestAndroidSetup : BaseSetup<AndroidCoreApp>;

public class FlyoutSetup : BaseSetup<AndroidCoreApp>
{
    /// <summary>
    /// Swaps in the flyout presenter, whose three attribute types mark which view models go left,
    /// main or right; MenuViewModel and PageViewModel carry the first two.
    /// </summary>
    protected override Type ViewPresenter => typeof(FlyoutViewPresenter<FlyoutLeftAttribute, FlyoutMainAttribute, FlyoutRightAttribute>);
}

[Application]
public class TestAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : Zaldenia.Android.Base.Mvx.Lifecycle.BaseApplication<TestAndroidSetup, AndroidCoreApp>(javaReference, transfer)
{
    /// <summary>
    /// Loads this assembly plus TestBiometrics, so biometric requests from the interactions service
    /// reach that class.
    /// </summary>
    public override Task LoadModules() => Modules.Load(GetType().Assembly, typeof(TestBiometrics));
}

[Application]
public class FlyoutAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : Zaldenia.Android.Base.Mvx.Lifecycle.BaseApplication<FlyoutSetup, AndroidCoreApp>(javaReference, transfer)
{
    /// <summary>
    /// The flyout tests use no modules, so none are loaded.
    /// </summary>
    public override Task LoadModules() => Task.CompletedTask;
}

/// <summary>A biometrics module as a platform module provides it: face recognition that accepts every attempt.</summary>
public class TestBiometrics : IBiometrics
{
    /// <summary>
    /// Kept so a test can check the reason that reached the module.
    /// </summary>
    public IFingerprintAuthenticationInfo LastInfo { get; private set; }
    /// <summary>The user neither looks nor touches: no answer comes.</summary>
    public bool Silent { get; set; }
    /// <summary>
    /// Loading and unloading succeed unconditionally, so the module is always registered.
    /// </summary>
    public Task<bool> TryLoad(Assembly coreAssembly, Zaldenia.Core.Controllers.Contracts.IDependencyResolver dependencyResolver) => Task.FromResult(true);
    public Task<bool> TryUnload() => Task.FromResult(true);
    public Task<BiometricType> Biometrics() => Task.FromResult(BiometricType.Face);
    public Task<bool> AuthenticateWithFingerprint(IFingerprintAuthenticationInfo info, int timeout)
    {
        LastInfo = info;
        return Silent ? new TaskCompletionSource<bool>().Task : Task.FromResult(true);
    }
}

public class AndroidSplashViewModel : SplashViewModel
{
    /// <summary>
    /// The splash's only step is to go to Home, and AndroidDevice.Start waits for exactly that.
    /// </summary>
    protected override void DoNavigate() => NavigationService.Navigate<HomeViewModel>();
}

public class HomeViewModel : ViewModel
{
    /// <summary>
    /// The initial title is what TitleView shows first; Rename changes it later through the
    /// binding.
    /// </summary>
    public HomeViewModel() => Title = "Home";
    public void Rename(string title) => Title = title;
}

/// <summary>
/// Empty view models; each is matched to its view below by the view's type argument.
/// </summary>
public class DetailViewModel : ViewModel;
public class RideViewModel : ViewModel;
public class NoteViewModel : ViewModel;
public class ConfirmViewModel : ViewModel;
public class TabOneViewModel : ViewModel;
public class TabTwoViewModel : ViewModel;
public class FlyoutHostViewModel : ViewModel;
[FlyoutLeft] public class MenuViewModel : ViewModel;
[FlyoutMain] public class PageViewModel : ViewModel;
public class FilterViewModel : ViewModel;

/// <summary>
/// MainLauncher makes this the activity the device launches. NoHistory keeps it off the back stack,
/// so Back from Home does not return to it.
/// </summary>
[Activity(MainLauncher = true, NoHistory = true)]
public class SplashActivity : BaseSplash<AndroidSplashViewModel>
{
    /// <summary>
    /// A null InsetsLayout means no view of this activity gets inset padding, unlike HomeActivity,
    /// whose Root does.
    /// </summary>
    protected override View InsetsLayout => null;
    protected override void CreateUi() => SetContentView(new TextView(this) { Text = "Loading" });
}

/// <summary>A screen as apps write it: built in code, bound to its view model, with a fragment container and a tab bar.</summary>
[Activity]
public class HomeActivity : BaseActivity<HomeViewModel>
{
    /// <summary>
    /// NoteFragment and GarageFragment name this id as their FragmentContentId, so it must stay
    /// equal to the FrameLayout id set in CreateUi.
    /// </summary>
    public const int ContentId = 1001;
    /// <summary>
    /// Records the inset and keyboard callbacks in the order they came, for ActivityTests to
    /// compare.
    /// </summary>
    public List<string> Events { get; } = [];
    public LinearLayout Root { get; private set; }
    public TextView TitleView { get; private set; }
    public ZaldeniaBottomNavigationView Tabs { get; private set; }

    /// <summary>
    /// Root is the view whose padding follows the system bars and the keyboard, as ActivityTests
    /// checks through PaddingBottom.
    /// </summary>
    protected override View InsetsLayout => Root;

    protected override void CreateUi()
    {
        Root = new LinearLayout(this) { Orientation = Orientation.Vertical };
        TitleView = ViewBuilder.CreateView<TextView>(this, ViewBuilder.Match, ViewBuilder.Wrap, Root);
        Root.AddView(new FrameLayout(this) { Id = ContentId });
        // These two ids come from resource names that must match the strings TabFragment returns,
        // or the tab presenter will not find its containers.
        Root.AddView(new FrameLayout(this) { Id = "tab_content".Id() });
        Root.AddView(Tabs = new ZaldeniaBottomNavigationView(this) { Id = "tab_bar".Id() });
        SetContentView(Root);

        var set = this.CreateBindingSet<HomeActivity, HomeViewModel>();
        set.Bind(TitleView).For(v => v.Text).To(vm => vm.Title);
        // Apply starts the binding, so TitleView shows the view model's current Title and follows
        // later changes.
        set.Apply();
    }

    protected override void OnStatusBarHeightChanged(int height) => Events.Add("status bar " + height);
    protected override void OnKeyboardShow(int height) => Events.Add("keyboard " + height);
    protected override void OnKeyboardHide() => Events.Add("keyboard hidden");
}

[Activity]
public class DetailActivity : BaseActivity<DetailViewModel>
{
    protected override View InsetsLayout => null;
    protected override void CreateUi() => SetContentView(new TextView(this) { Text = "Detail" });
}

/// <summary>A screen that goes back to the splash when Android brings it back after the process was gone.</summary>
[Activity]
public class RideActivity : BaseActivity<RideViewModel, AndroidSplashViewModel>
{
    protected override View InsetsLayout => null;
    protected override void CreateUi() => SetContentView(new TextView(this) { Text = "Ride" });
}

/// <summary>
/// Shown inside Home's content frame, and AddToBackStack puts each showing on the fragment back
/// stack.
/// </summary>
[MvxFragmentPresentation(ActivityHostViewModelType = typeof(HomeViewModel), FragmentContentId = HomeActivity.ContentId, AddToBackStack = true)]
public class NoteFragment : BaseFragment<NoteViewModel>
{
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState)
    {
        // The binding context is set up before the binding set is created, so the Title binding
        // resolves against this fragment's view model.
        this.EnsureBindingContextIsSet();
        var text = new TextView(Context);
        var set = this.CreateBindingSet<NoteFragment, NoteViewModel>();
        set.Bind(text).For(v => v.Text).To(vm => vm.Title);
        set.Apply();
        return text;
    }
}

/// <summary>
/// Presented as a dialog, which PresentationTests finds through device.Dialogs.
/// </summary>
[MvxDialogFragmentPresentation]
public class ConfirmDialog : BaseDialogFragment<ConfirmViewModel>
{
    protected override void CreateView(RelativeLayout view) => ViewBuilder.CreateView<TextView>(Context, ViewBuilder.Wrap, ViewBuilder.Wrap, view).Text = "Sure?";
}

/// <summary>
/// All tabs share Home's tab bar and tab content container, found by resource name, and are hosted
/// by HomeViewModel, so Home must be showing.
/// </summary>
public abstract class TabFragment<T> : BottomNavigationTabFragment<T> where T : ViewModel
{
    protected override string BottomNavigationViewResourceId => "tab_bar";
    protected override string FragmentContainerResourceId => "tab_content";
    protected override Type ActivityHostViewModelType => typeof(HomeViewModel);
    /// <summary>
    /// The tab shows its class name, which is how PresentationTests spots the selected tab in
    /// device.Screen().
    /// </summary>
    protected override void CreateView() => Container.AddView(new TextView(Context) { Text = GetType().Name });
    protected override void Bind() { }
}

public class TabOneFragment : TabFragment<TabOneViewModel>;
public class TabTwoFragment : TabFragment<TabTwoViewModel>;

[Activity]
public class FlyoutActivity : BaseActivity<FlyoutHostViewModel>, IFlyoutActivity
{
    /// <summary>
    /// Set in CreateUi and exposed through IFlyoutActivity, where the flyout pane containers and
    /// AnimateLeft are reached.
    /// </summary>
    public BaseFragmentView FragmentView { get; set; }
    protected override View InsetsLayout => null;
    protected override void CreateUi() => SetContentView(FragmentView = new BaseFragmentView(this));
}

public abstract class FlyoutFragment<T> : BaseFragment<T> where T : ViewModel
{
    /// <summary>
    /// Each pane shows its own class name as text.
    /// </summary>
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState) => new TextView(Context) { Text = GetType().Name };
}

[FlyoutPresentation(ActivityHostViewModelType = typeof(FlyoutHostViewModel))]
public class MenuFragment : FlyoutFragment<MenuViewModel>;

[FlyoutPresentation(ActivityHostViewModelType = typeof(FlyoutHostViewModel))]
public class PageFragment : FlyoutFragment<PageViewModel>;

/// <summary>
/// FlyoutPosition.Right sends this pane to the right container.
/// </summary>
[FlyoutPresentation(ActivityHostViewModelType = typeof(FlyoutHostViewModel), FlyoutPosition = FlyoutPosition.Right)]
public class FilterFragment : FlyoutFragment<FilterViewModel>;

public class GarageViewModel : ViewModel;
public class BikeViewModel : ViewModel;
public class WheelViewModel : ViewModel;
public class RouteViewModel : ViewModel;
public class ClimbViewModel : ViewModel;

/// <summary>A page of Home that holds its own tab bar, tab content and view pager.</summary>
[MvxFragmentPresentation(ActivityHostViewModelType = typeof(HomeViewModel), FragmentContentId = HomeActivity.ContentId)]
public class GarageFragment : BaseFragment<GarageViewModel>
{
    /// <summary>
    /// The ids of GarageFragment's own containers; the tab and pager presentation attributes below
    /// refer to these constants, so they must stay in step.
    /// </summary>
    public const int TabBarId = 2001, TabContentId = 2002, PagerId = 2003;

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState)
    {
        var root = new LinearLayout(Context);
        root.AddView(new FrameLayout(Context) { Id = TabContentId });
        root.AddView(new ZaldeniaBottomNavigationView(Context) { Id = TabBarId });
        root.AddView(new AndroidX.ViewPager.Widget.ViewPager(Context) { Id = PagerId });
        return root;
    }
}

/// <summary>
/// A tab inside GarageFragment: TabBarId is its tab bar and TabContentId its content frame.
/// PresentationTests expects the second tab registered, WheelFragment, to sit at index 1.
/// </summary>
[ZaldeniaBottomNavigationPresentation(GarageFragment.TabBarId, GarageFragment.TabContentId, null, typeof(GarageFragment))]
public class BikeFragment : FlyoutFragment<BikeViewModel>;

[ZaldeniaBottomNavigationPresentation(GarageFragment.TabBarId, GarageFragment.TabContentId, null, typeof(GarageFragment))]
public class WheelFragment : FlyoutFragment<WheelViewModel>;

/// <summary>
/// A page of GarageFragment's ViewPager, found through PagerId.
/// </summary>
[MvxViewPagerFragmentPresentation(FragmentHostViewType = typeof(GarageFragment), ViewPagerResourceId = GarageFragment.PagerId)]
public class RoutePage : FlyoutFragment<RouteViewModel>;

[MvxViewPagerFragmentPresentation(FragmentHostViewType = typeof(GarageFragment), ViewPagerResourceId = GarageFragment.PagerId)]
public class ClimbPage : FlyoutFragment<ClimbViewModel>;

public static class AndroidDevice
{
    /// <summary>Starts the app's process on a new stand-in device, taps its icon and waits until the splash has moved on to Home.</summary>
    public static async Task<(StandInDevice Device, HomeActivity Home)> Start<TApplication>() where TApplication : Application
    {
        var device = StandInDevice.Start<TApplication>();
        device.Launch<SplashActivity>();
        // Returns once the splash has handed over to HomeActivity; both Application classes reach
        // it because they share AndroidCoreApp and its splash view model.
        var home = await Wait.For(() => device.Current as HomeActivity);
        return (device, home);
    }
}
