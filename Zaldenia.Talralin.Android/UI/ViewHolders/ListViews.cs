/*
 * Row holders for two kinds of list data: a heading and a GPX file. Each builds its text views
 * once in Bind and sets their text from the item in Update.
 */
using System.Globalization;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.Lists.Mvx;
using Zaldenia.Android.UI;
using Zaldenia.Talralin.Core.BL.ListItems;
using Zaldenia.Talralin.Core.UI;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Android.UI.ViewHolders;

/// <summary>A heading row.</summary>
public class TitleListView(ViewGroup itemView, IMvxAndroidBindingContext context) : BaseViewHolder<TitleListItem>(itemView, context)
{
    private TextView _title;

    protected override void Bind()
    {
        _title = ViewBuilder.CreateView<TextView>(Context, ViewBuilder.Match, ViewBuilder.Wrap, (ViewGroup)ItemView);
        _title.SetPadding(Dimensions.Padding, Dimensions.Padding16);
        _title.SetSize(Dimensions.FontTitleSize);
        _title.SetFont(Fonts.PrimaryFontBold.ToFont());
    }

    /// <summary>
    /// Only the text changes per item; the size and font were set once in Bind.
    /// </summary>
    public override void Update(TitleListItem data, int position, int total) => _title.Text = data.Title;
}

/// <summary>A GPX file: its name, and under it its length.</summary>
public class GpxFileView(ViewGroup itemView, IMvxAndroidBindingContext context) : BaseViewHolder<GpxFile>(itemView, context)
{
    private TextView _name;
    private TextView _distance;

    protected override void Bind()
    {
        // The cast needs the row's item view to be a LinearLayout. Its orientation is switched to
        // vertical so the distance sits under the name.
        var row = (LinearLayout)ItemView;
        row.Orientation = Orientation.Vertical;
        row.SetPadding(Dimensions.Padding, Dimensions.Padding16);
        _name = ViewBuilder.CreateView<TextView>(Context, ViewBuilder.Match, ViewBuilder.Wrap, row);
        _name.SetTextColor(Colors.Text.ToColor());
        _name.SetFont(Fonts.PrimaryFontBold.ToFont());
        _distance = ViewBuilder.CreateView<TextView>(Context, ViewBuilder.Wrap, ViewBuilder.Wrap, row);
        _distance.SetTextColor(Colors.Grey.ToColor());
        _distance.SetFont(Fonts.PrimaryFont.ToFont());
    }

    public override void Update(GpxFile data, int position, int total)
    {
        _name.Text = data.Name;
        // Distance is shown with one decimal place and a dot separator; for example, 12.36 becomes
        // "12.4 km". The unit is always km.
        _distance.Text = data.Distance.ToString("0.0", CultureInfo.InvariantCulture) + " km";
    }
}
