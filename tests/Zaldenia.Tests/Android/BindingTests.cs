/*
 * Tests the binding helpers and the UI helpers on a running app. Rider is the bound model;
 * RiderRow and RiderBadge bind its name, its active flag and its command, and CommandButton
 * implements the command binding interface the library calls into. The binding test changes the
 * model and swaps DataContext, checking that values and clicks follow the current rider only. The
 * other tests call the list flatten converter and the colour, resource, font and layout extensions
 * directly and compare Android values.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using MvvmCross.Converters;
using Zaldenia.Android.Base.Mvx.Bindings;
using Zaldenia.Android.Base.Mvx.Common;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Android.Base.Mvx.Converters;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.UI;
using Zaldenia.Android.UI.ViewProperties;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.BL.List;
using Zaldenia.Core.Commands;
using Zaldenia.Core.UI;
using Xunit;

namespace Zaldenia.Tests.Android;

public class Rider : MvvmCross.ViewModels.MvxNotifyPropertyChanged
{
    private string _name;
    private bool _active;
    /// <summary>
    /// Each setter raises PropertyChanged, which is what carries new values to bound views.
    /// </summary>
    public string Name { get => _name; set { _name = value; RaisePropertyChanged(); } }
    public bool Active { get => _active; set { _active = value; RaisePropertyChanged(); } }
    /// <summary>
    /// Each rider gets its own command, which casts its parameter to Rider and counts on it, so a
    /// click credits whichever rider is passed as the parameter.
    /// </summary>
    public ZaldeniaCommand Open { get; } = new(p => ((Rider)p).Opened++) { Text = "Open" };
    public int Opened { get; set; }
}

/// <summary>A button that runs a Zaldenia command, as the app's controls do.</summary>
public class CommandButton(Context context) : Button(context), IZaldeniaCommandBinding
{
    public ZaldeniaCommand Command { get; set; }
    public object Parameter { get; set; }
    /// <summary>
    /// Runs the command with Parameter, which RiderRow sets to its DataContext.
    /// </summary>
    public void OnClick(object sender, EventArgs e) => Command.Execute(Parameter);
    /// <summary>
    /// The enabled state follows CanExecute for the current Parameter.
    /// </summary>
    public void OnExecuteChanged(object sender, EventArgs e) => Enabled = Command.CanExecute(Parameter);
    /// <summary>
    /// The button caption comes from the command's Text, "Open" for Rider.
    /// </summary>
    public void CommandSet() => Text = Command.Text;
    public void OnPropertyChanged(object sender, PropertyChangedEventArgs e) => Text = Command.Text;
}

public class RiderRow : MvxBindableGroup<Rider>
{
    public TextView Name { get; }
    public CommandButton Open { get; }

    public RiderRow(Context context) : base(context)
    {
        AddView(Name = new TextView(context));
        AddView(Open = new CommandButton(context));
    }

    public override void CreateBindings()
    {
        // The test expects a click after DataContext is swapped to count on the new rider, which
        // holds only if this runs again for the new context.
        Open.Parameter = DataContext;
        BindingSet.Bind(Name).For(v => v.Text).To(r => r.Name);
        // The converter turns false into Gone and true into Visible, as the test checks.
        BindingSet.Bind(Name).For(v => v.Visibility).To(r => r.Active).WithConversion(new VisibilityConverter());
        BindingSet.Bind(Open).For(v => v.Command).To(r => r.Open);
    }
}

public class RiderBadge(Context context) : MvxBindable<Rider>(context)
{
    public string Label { get; set; }
    /// <summary>
    /// Binds the badge's own Label property, not a child view's.
    /// </summary>
    public override void CreateBindings() => BindingSet.Bind(this).For(v => v.Label).To(r => r.Name);
}

public class BindingTests
{
    [Fact]
    public async Task Bindable_views_move_values_and_run_commands_through_the_registered_command_binding()
    {
        var (_, home) = await AndroidDevice.Start<TestAndroidApplication>();
        var (rider, other) = (new Rider { Name = "Anna", Active = true }, new Rider { Name = "Bas" });
        var row = new RiderRow(home) { DataContext = rider };
        var badge = new RiderBadge(home) { DataContext = rider };

        Assert.Equal(("Anna", ViewStates.Visible, "Open", "Anna"), (row.Name.Text, row.Name.Visibility, row.Open.Text, badge.Label));
        rider.Name = "Anna B.";
        rider.Active = false;
        // Both views follow property changes; Active false hides the name with Gone.
        Assert.Equal(("Anna B.", ViewStates.Gone, "Anna B."), (row.Name.Text, row.Name.Visibility, badge.Label));
        Assert.True(row.Open.PerformClick());
        Assert.Equal(1, rider.Opened);

        row.DataContext = other;
        rider.Name = "Anna C.";
        // After the swap, changes to the old rider no longer reach the row.
        Assert.Equal("Bas", row.Name.Text);
        row.Open.PerformClick();
        // Worked counts: the first click gave rider 1; the second, after the swap, goes to other,
        // leaving (1, 1).
        Assert.Equal((1, 1), (rider.Opened, other.Opened));
    }

    [Fact]
    public void The_flatten_converter_puts_each_section_s_items_after_it()
    {
        var section = new BaseListSection { Id = "s", ListItems = new ObservableCollection<IListItem> { new BaseListItem { Id = "a" }, new BaseListItem { Id = "b" } } };
        var list = new ObservableCollection<IListItem> { section, new BaseListSection { Id = "empty" }, new BaseListItem { Id = "c" } };

        var flat = (ObservableCollection<IListItem>)((IMvxValueConverter)new FlattenListConverter()).Convert(list, typeof(ObservableCollection<IListItem>), null, CultureInfo.InvariantCulture);

        // Each section is followed by its own items, an empty section still appears on its own,
        // and a plain item stays where it was.
        Assert.Equal(["s", "a", "b", "empty", "c"], flat.Select(i => i.Id));
    }

    [Fact]
    public async Task UI_helpers_turn_colours_images_fonts_and_strings_into_android_values_and_lay_out_views()
    {
        var (_, home) = await AndroidDevice.Start<TestAndroidApplication>();
        var resources = home.Resources;
        resources.Add("string", "app_name", "Talralin");
        var close = new global::Android.Graphics.Drawables.Drawable { Name = "icon_close" };
        resources.Add("drawable", "icon_close", close);
        resources.Assets.Folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllBytes(Path.Combine(resources.Assets.Folder, "Inter.ttf"), [0]);

        // Six-digit hex gets full alpha: "#FF8800" gives 0xFFFF8800, which is past int.MaxValue
        // and so needs unchecked.
        Assert.Equal(unchecked((int)0xFFFF8800), (int)new ZaldeniaColor("#FF8800").ToColor());
        Assert.Equal("Talralin", "app_name".GetValue());
        // A missing string resource throws rather than returning an empty value.
        Assert.Throws<global::Android.Content.Res.Resources.NotFoundException>(() => "missing".GetValue());
        Assert.Same(close, new ZaldeniaImage("icon_close").ToDrawable(home));
        // A font name maps to an asset file with the .ttf extension; the file is written into the
        // asset folder above.
        Assert.Equal("Inter.ttf", "Inter".ToFont().Asset);
        var toggle = new SwitchCompat(home);
        toggle.SetColors(new ZaldeniaColor("#FF0000"), new ZaldeniaColor("#00FF00"));
        Assert.Equal(76, new global::Android.Graphics.Color(toggle.TrackDrawable.TintList.Colors[2]).A);

        var row = ViewBuilder.CreateView<LinearLayout>(home);
        var label = ViewBuilder.CreateView<TextView>(home, 0, ViewBuilder.Wrap);
        // The left margin goes through DpToPx, so 8 dp becomes the 22 asserted below, while the
        // top margin of 4 is passed in pixels and stays 4.
        label.SetMargins(8.DpToPx(), 4);
        row.AddView(label);
        label.SetWeight(1);
        // A single size argument gives both width and height, 120 by 120.
        var box = ViewBuilder.CreateView<RelativeLayout>(home, 120);
        var icon = ViewBuilder.CreateView<ImageView>(home, 24, 24, box);
        icon.CenterInParent();
        // Aligning adds to the rules already set rather than replacing them, so all three are
        // expected, in the order they were added.
        icon.AlignToParent(XAlign.Right, YAlign.Top);
        ViewBuilder.CreateView<LinearLayout>(home, 24, 24, box).SetWeight(1);

        var labelParams = Assert.IsType<LinearLayout.LayoutParams>(label.LayoutParameters);
        // A LinearLayout created without sizes gets Match as its width.
        Assert.Equal((ViewBuilder.Match, 0, 22, 4, 1f), (row.LayoutParameters.Width, labelParams.Width, labelParams.LeftMargin, labelParams.TopMargin, labelParams.Weight));
        Assert.Equal((120, 120), (box.LayoutParameters.Width, box.LayoutParameters.Height));
        Assert.Equal([LayoutRules.CenterInParent, LayoutRules.AlignParentRight, LayoutRules.AlignParentTop], ((RelativeLayout.LayoutParams)icon.LayoutParameters).Rules);
    }
}
