/*
 * A list row for a RangeSliderSectionItem. Bind builds the row once: a title that takes the spare
 * width, and the range text at its right end. Update fills both for each item the row shows.
 */
using System.Globalization;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Zaldenia.Android.Lists.Mvx;
using Zaldenia.Android.UI;
using Zaldenia.Talralin.Core.BL.Sections;
using Zaldenia.Talralin.Core.UI;

namespace Zaldenia.Talralin.Android.UI.Sections;

/// <summary>A range of a filter screen: its title, and from and to.</summary>
public class RangeSliderSectionView(ViewGroup itemView, IMvxAndroidBindingContext context) : BaseViewHolder<RangeSliderSectionItem>(itemView, context)
{
    private TextView _title;
    private TextView _range;

    protected override void Bind()
    {
        var row = (LinearLayout)ItemView;
        row.SetPadding(Dimensions.Padding, Dimensions.Padding16);
        _title = ViewBuilder.CreateView<TextView>(Context, 0, ViewBuilder.Wrap, row);
        _title.SetWeight(1);
        _range = ViewBuilder.CreateView<TextView>(Context, ViewBuilder.Wrap, ViewBuilder.Wrap, row);
    }

    public override void Update(RangeSliderSectionItem data, int position, int total)
    {
        _title.Text = data.Title;
        // Invariant culture keeps a dot as the decimal separator; for example, From 10.5 and To 40
        // show as "10.5 - 40".
        _range.Text = data.From.ToString(CultureInfo.InvariantCulture) + " - " + data.To.ToString(CultureInfo.InvariantCulture);
    }
}
