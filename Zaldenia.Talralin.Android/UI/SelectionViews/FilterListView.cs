/*
 * A list row for one filter: a checkbox whose text, ticked state and tap are bound to the
 * FilterListItem it shows. A tap runs C_Toggle, which flips Active on the item and on its helper.
 * RideFilterListView and GpxFilterListView are the concrete rows for ride filters and GPX file
 * filters.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.Lists.Mvx;
using Zaldenia.Android.UI;
using Zaldenia.Talralin.Core.BL.ListItems.Filters;
using Zaldenia.Talralin.Core.UI;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Android.UI.SelectionViews;

/// <summary>A filter row: its title, ticked while the filter is on; a tap turns it on or off.</summary>
public abstract class FilterListView<T>(ViewGroup itemView, IMvxAndroidBindingContext context) : BaseViewHolder<FilterListItem<T>>(itemView, context)
{
    protected override void Bind()
    {
        var box = ViewBuilder.CreateView<CheckBox>(Context, ViewBuilder.Match, ViewBuilder.Wrap, (ViewGroup)ItemView);
        box.SetPadding(Dimensions.Padding, Dimensions.Padding16);
        box.SetTextColor(Colors.Text.ToColor());
        box.SetFont(Fonts.PrimaryFont.ToFont());

        var set = this.CreateBindingSet<FilterListView<T>, FilterListItem<T>>();
        set.Bind(box).For(v => v.Text).To(vm => vm.Title);
        // Active raises PropertyChanged when it is set, so the tick follows each toggle.
        set.Bind(box).For(v => v.Checked).To(vm => vm.Active);
        set.Bind(box).For("Click").To(vm => vm.C_Toggle);
        set.Apply();
    }
}

public class RideFilterListView(ViewGroup itemView, IMvxAndroidBindingContext context) : FilterListView<BaseRide>(itemView, context);

public class GpxFilterListView(ViewGroup itemView, IMvxAndroidBindingContext context) : FilterListView<GpxFile>(itemView, context);
