/*
 * Drives the Android list widgets on the test device through MvvmCross bindings. Activities chain
 * template selectors that map each data type to a view holder type, then bind a recycler view or
 * list pager to a view model collection. They record adapter attach and detach events, holder
 * updates and reported page positions. The tests swipe, draw frames and change the collections,
 * then check which holders exist, where the sticky header is drawn and which page and dot are
 * selected. A standalone test checks the selector's mapping from data types to view types.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Zaldenia.Android.Base.Mvx.Lifecycle;
using Zaldenia.Android.Lists.Mvx;
using Zaldenia.Android.Lists.Mvx.Helpers;
using Zaldenia.Android.Lists.Mvx.ItemDecoration;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels;
using Zaldenia.Tests.Android;
using Xunit;

namespace Zaldenia.Tests.Lists;

public record Group(string Name);

public class RidersViewModel : ViewModel
{
    /// <summary>
    /// Seven items in all, two Group headers and five Rider rows. With the list 300 pixels high and
    /// each row 100 high, only the first three rows fit on screen at first.
    /// </summary>
    public ObservableCollection<object> Items { get; } =
        [new Group("A"), new Rider { Name = "Anna" }, new Rider { Name = "Bas" }, new Rider { Name = "Cor" }, new Group("B"), new Rider { Name = "Dirk" }, new Rider { Name = "Eva" }];
}

public class PagesViewModel : ViewModel
{
    public ObservableCollection<Group> Pages { get; } = [new("Page 1"), new("Page 2"), new("Page 3")];
}

/// <summary>
/// Holder for Group items. Bind builds the title view, and every Update call is recorded with the
/// item, its position and the total item count, so tests can check what the adapter passed.
/// </summary>
public class GroupHolder(ViewGroup itemView, IMvxAndroidBindingContext context) : BaseViewHolder<Group>(itemView, context)
{
    public TextView Title { get; private set; }
    public List<(object Item, int Position, int Total)> Updates { get; } = [];
    /// <summary>
    /// Bind assigns Title, which Update writes to, so Update depends on Bind having run first.
    /// </summary>
    protected override void Bind() => ((ViewGroup)ItemView).AddView(Title = new TextView(Context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 100) });
    public override void Update(Group data, int position, int total)
    {
        Updates.Add((data, position, total));
        Title.Text = data.Name;
    }
}

/// <summary>
/// Adds nothing to GroupHolder; it gives OverrideTemplate a distinct holder type to swap in for
/// Group.
/// </summary>
public class OtherGroupHolder(ViewGroup itemView, IMvxAndroidBindingContext context) : GroupHolder(itemView, context);

/// <summary>
/// Holder for Rider items. The shown name comes from a MvvmCross binding to Rider.Name, while
/// Update only records its arguments.
/// </summary>
public class RiderHolder(ViewGroup itemView, IMvxAndroidBindingContext context) : BaseViewHolder<Rider>(itemView, context)
{
    public List<(object Item, int Position, int Total)> Updates { get; } = [];
    protected override void Bind()
    {
        var name = new TextView(Context) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 100) };
        ((ViewGroup)ItemView).AddView(name);
        // The binding set has the holder as target and Rider as source, so the TextView's Text
        // follows the Name of the holder's data context.
        var set = this.CreateBindingSet<RiderHolder, Rider>();
        set.Bind(name).For(v => v.Text).To(r => r.Name);
        set.Apply();
    }
    public override void Update(Rider data, int position, int total) => Updates.Add((data, position, total));
}

/// <summary>A list screen as an app writes it: selectors chained, the activity's binding context, the items bound.</summary>
[Activity]
public class RidersActivity : BaseActivity<RidersViewModel>
{
    public BaseRecyclerView List { get; private set; }
    public List<Java.Lang.Object> Attached { get; } = [];
    public List<Java.Lang.Object> Detached { get; } = [];
    protected override View InsetsLayout => null;

    /// <summary>
    /// Selectors and the binding context are set before ItemsSource is bound. The attach and detach
    /// handlers are subscribed before the list is shown, so the first visible holders are recorded.
    /// </summary>
    protected override void CreateUi()
    {
        List = new BaseRecyclerView(this) { LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 300) };
        List.AddSelector(typeof(GroupHolder), typeof(Group)).AddSelector(typeof(RiderHolder), typeof(Rider));
        List.BindingContext = BindingContext;
        // The cast relies on the recycler view having created a BaseRecyclerAdapter for itself.
        var adapter = (BaseRecyclerAdapter)List.Adapter;
        adapter.OnViewAttached += (s, holder) => Attached.Add(holder);
        adapter.OnViewDetached += (s, holder) => Detached.Add(holder);
        SetContentView(List);
        var set = this.CreateBindingSet<RidersActivity, RidersViewModel>();
        set.Bind(List).For(v => v.ItemsSource).To(vm => vm.Items);
        set.Apply();
    }
}

/// <summary>
/// Page indicator with a fixed dot radius and margin.
/// </summary>
public class Dots(Context context) : BaseIndicatorView(context)
{
    public override int Radius { get; set; } = 20;
    public override int Margin { get; set; } = 10;
}

/// <summary>
/// Reports three pages and nothing else; the paging test only reads CurrentItem.
/// </summary>
public class ThreePages : PagerAdapter
{
    public override int Count => 3;
}

[Activity]
public class PagesActivity : BaseActivity<PagesViewModel>
{
    public BaseListViewPager Pager { get; private set; }
    public Dots Indicator { get; private set; }
    public BaseViewPager Tabs { get; private set; }
    public List<int> Positions { get; } = [];
    protected override View InsetsLayout => null;

    /// <summary>
    /// Stacks a 300-pixel list pager, the dot indicator and a plain view pager. The dot drawables
    /// are named "dot" and "selected" so the test can read the selected dot back through each dot's
    /// Background.ToString().
    /// </summary>
    protected override void CreateUi()
    {
        var root = new LinearLayout(this) { Orientation = Orientation.Vertical };
        root.AddView(Pager = new BaseListViewPager(this) { LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 300) });
        root.AddView(Indicator = new Dots(this) { Circle = new GradientDrawable { Name = "dot" }, SelectedCircle = new GradientDrawable { Name = "selected" } });
        root.AddView(Tabs = new BaseViewPager(this) { Adapter = new ThreePages() });
        SetContentView(root);
        Pager.AddSelector(typeof(GroupHolder), typeof(Group));
        Pager.BindingContext = BindingContext;
        var set = this.CreateBindingSet<PagesActivity, PagesViewModel>();
        set.Bind(Pager).For(v => v.ItemsSource).To(vm => vm.Pages);
        set.Apply();
        // The indicator is linked after the pages are bound; the test expects one dot per page,
        // three in all.
        Indicator.SetRecyclerView(Pager);
        // Each position the pager reports is recorded and passed on to the indicator as its
        // selected dot.
        Pager.OnPositionChanged += (s, position) =>
        {
            Positions.Add(position);
            Indicator.SetSelected(position);
        };
    }
}

public class ListTests
{
    /// <summary>
    /// Starts the test app, navigates to the view model, asserts that navigation succeeded, and
    /// returns the device with the current activity, asserted to be of type T.
    /// </summary>
    private static async Task<(StandInDevice Device, T Activity)> Show<T, TViewModel>() where T : Activity where TViewModel : ViewModel
    {
        var (device, _) = await AndroidDevice.Start<TestAndroidApplication>();
        Assert.True(await Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>().Navigate<TViewModel>());
        return (device, Assert.IsType<T>(device.Current));
    }

    [Fact]
    public async Task Each_shown_item_gets_the_holder_registered_for_its_type_and_is_updated_with_its_position()
    {
        var (device, riders) = await Show<RidersActivity, RidersViewModel>();
        var items = riders.ViewModel.Items;

        // Only three holders are attached at first, because 300 pixels / 100 pixels per row = 3
        // rows: one group and two riders. Each Update receives the item's index and the total of
        // 7.
        Assert.Equal([typeof(GroupHolder), typeof(RiderHolder), typeof(RiderHolder)], riders.Attached.Select(h => h.GetType()));
        Assert.Equal((items[0], 0, 7), Assert.Single(((GroupHolder)riders.Attached[0]).Updates));
        Assert.Equal((items[2], 2, 7), Assert.Single(((RiderHolder)riders.Attached[2]).Updates));
        var screen = device.Screen();
        // The screen dump shows header "A" above the first rider, and that rider above the second.
        // The third rider's name is not on screen yet.
        Assert.True(screen.IndexOf("\"A\"") < screen.IndexOf("\"Anna\"") && screen.IndexOf("\"Anna\"") < screen.IndexOf("\"Bas\""), screen);
        Assert.DoesNotContain("\"Cor\"", screen);
    }

    [Fact]
    public async Task The_adapter_tells_when_holders_are_attached_and_detached()
    {
        var (device, riders) = await Show<RidersActivity, RidersViewModel>();
        var first = riders.Attached[0];

        // Scrolling by 100 pixels moves the first row fully out and brings the fourth in. Exactly
        // one holder, the first, is detached, and the attached count rises to 4.
        device.Swipe(riders.List, 0, -100);
        Assert.Equal([first], riders.Detached);
        Assert.Equal(4, riders.Attached.Count);
        Assert.Contains("\"Cor\"", device.Screen());

        // Clearing the items detaches the three rows still on screen; with the one detached by the
        // swipe, that makes 4, and the list has no child views left.
        riders.ViewModel.Items.Clear();
        Assert.Equal(4, riders.Detached.Count);
        Assert.Equal(0, riders.List.ChildCount);
    }

    [Fact]
    public async Task The_sticky_header_draws_the_header_of_the_top_item_and_is_pushed_up_by_the_next_header()
    {
        var (device, riders) = await Show<RidersActivity, RidersViewModel>();
        // Adds a sticky header decoration for GroupHolder items. The Header helper takes the last
        // TextView drawn in a frame as the header.
        riders.List.AddItemDecoration(new StickyHeaderItemDecoration(riders.List, typeof(GroupHolder)));
        static (string Text, float Y, View View) Header(Canvas frame) =>
            frame.Drawn.Where(d => d.View is TextView).Select(d => (((TextView)d.View).Text, d.Y, d.View)).Last();

        // Traced with 100-pixel rows: after 150 pixels the top item belongs to group A, and header
        // A sits at 0. After 350 pixels group B's row, which starts at 400, is 50 pixels from the
        // top, so header A is pushed to -50 and keeps the same view. After 450 pixels B's own row
        // is at the top, and header B is drawn at 0.
        device.Swipe(riders.List, 0, -150);
        var a = Header(device.Draw());
        Assert.Equal(("A", 0f), (a.Text, a.Y));
        device.Swipe(riders.List, 0, -200);
        var pushed = Header(device.Draw());
        Assert.Equal(("A", -50f), (pushed.Text, pushed.Y));
        Assert.Same(a.View, pushed.View);
        device.Swipe(riders.List, 0, -100);
        var b = Header(device.Draw());
        Assert.Equal(("B", 0f), (b.Text, b.Y));

        // Replacing the Group at index 4 is expected to redraw the header as "B2" with a new view,
        // not the one drawn for "B".
        riders.ViewModel.Items[4] = new Group("B2");
        var renamed = Header(device.Draw());
        Assert.Equal(("B2", 0f), (renamed.Text, renamed.Y));
        Assert.NotSame(b.View, renamed.View);
    }

    [Fact]
    public async Task The_list_pager_snaps_to_pages_and_reports_the_new_page_to_the_indicator()
    {
        // Expects three dots, one per page. A 400-pixel swipe leaves the page and reports no
        // position, while a 700-pixel swipe snaps to page 1. The second dot is then selected, and
        // the view at (10, 10) shows "Page 2".
        var (device, pages) = await Show<PagesActivity, PagesViewModel>();
        Assert.Equal(3, pages.Indicator.ChildCount);

        device.Swipe(pages.Pager, -400);
        Assert.Empty(pages.Positions);
        device.Swipe(pages.Pager, -700);

        Assert.Equal([1], pages.Positions);
        Assert.Equal(["dot", "selected", "dot"], pages.Indicator.Dots.Select(d => d.Background.ToString()));
        Assert.Equal("Page 2", ((TextView)pages.Pager.FindChildViewUnder(10, 10).Find(v => v is TextView)).Text);
    }

    [Fact]
    public async Task The_view_pager_swipes_only_when_paging_is_enabled()
    {
        // A 300-pixel swipe leaves BaseViewPager on page 0 until SetPagingEnabled(true). After
        // that the same swipe moves it to page 1.
        var (device, pages) = await Show<PagesActivity, PagesViewModel>();

        device.Swipe(pages.Tabs, -300);
        Assert.Equal(0, pages.Tabs.CurrentItem);
        pages.Tabs.SetPagingEnabled(true);
        device.Swipe(pages.Tabs, -300);
        Assert.Equal(1, pages.Tabs.CurrentItem);
    }

    [Fact]
    public void A_template_added_twice_or_overridden_keeps_one_view_type_per_data_type()
    {
        // Group is added twice and then overridden with OtherGroupHolder. It must still map to one
        // view type, distinct from Rider's, and that view type must resolve to the latest holder
        // type.
        var selector = new BaseTemplateSelector();
        selector.AddTemplate(typeof(GroupHolder), typeof(Group));
        selector.AddTemplate(typeof(RiderHolder), typeof(Rider));
        selector.AddTemplate(typeof(GroupHolder), typeof(Group));
        selector.OverrideTemplate(typeof(OtherGroupHolder), typeof(Group));

        var (group, rider) = (selector.GetItemViewType(new Group("A")), selector.GetItemViewType(new Rider()));
        Assert.NotEqual(group, rider);
        Assert.Equal((typeof(OtherGroupHolder), typeof(RiderHolder)), (selector.GetViewHolderType(group), selector.GetViewHolderType(rider)));
    }
}
