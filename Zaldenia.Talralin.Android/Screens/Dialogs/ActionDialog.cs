/*
 * Builds the dialog once, at creation, from the view model's Items in list order. After the
 * header, each HtmlListItem becomes a WebView of its HTML and each MenuItem becomes a row with an
 * optional icon and a title. Items of any other type add nothing. A tap on a row's title runs the
 * view model's C_Select with that item. Bind ties the header's title and close icon to the view
 * model.
 */
using Android.Views;
using Android.Webkit;
using Android.Widget;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.UI;
using Zaldenia.Core.BL.List;
using Zaldenia.Talralin.Android.Screens.Base;
using Zaldenia.Talralin.Core.Commands;
using Zaldenia.Talralin.Core.UI;
using Zaldenia.Talralin.Core.ViewModels;

namespace Zaldenia.Talralin.Android.Screens.Dialogs;

/// <summary>The action dialog: its title and close icon, the texts as web pages, each menu item as a row with its icon.</summary>
[MvxDialogFragmentPresentation]
public class ActionDialog : BaseDialog<ActionDialogViewModel>
{
    private TextView _title;
    private ImageView _close;

    protected override void CreateUI()
    {
        (_title, _close) = AddHeader();

        foreach (var item in ViewModel.Items)
        {
            // The HTML is loaded with the app's asset folder as its base URL, so relative image
            // and style paths in it resolve to bundled assets.
            if (item is HtmlListItem html)
                ViewBuilder.CreateView<WebView>(Context, ViewBuilder.Match, ViewBuilder.Wrap, Content)
                    .LoadDataWithBaseURL("file:///android_asset/", html.DisplayHtml, "text/html", "UTF-8", null);
            else if (item is MenuItem menuItem)
                AddMenuItem(menuItem);
        }
    }

    private void AddMenuItem(MenuItem item)
    {
        var row = ViewBuilder.CreateView<LinearLayout>(Context, ViewBuilder.Match, ViewBuilder.Wrap, Content);
        row.SetPadding(Dimensions.Padding, Dimensions.Padding16);
        row.SetGravity(GravityFlags.CenterVertical);
        // An icon is drawn only for a Talralin Command whose Icon is set; any other command gives
        // a row with just the title.
        if (item.Command is Command { Icon: { } icon })
            ViewBuilder.CreateView<ImageView>(Context, Dimensions.IconSize, Dimensions.IconSize, row).SetImageDrawable(icon.ToDrawable());
        var title = ViewBuilder.CreateView<TextView>(Context, ViewBuilder.Match, ViewBuilder.Wrap, row);
        title.Text = item.Title;
        title.SetTextColor(Colors.Text.ToColor());
        // Only the title view takes the tap, not the icon beside it.
        title.Click += (sender, e) => ViewModel.C_Select.Execute(item);
    }

    protected override void Bind()
    {
        var set = CreateBindingSet();
        set.Bind(_title).For(v => v.Text).To(vm => vm.Title);
        set.Bind(_close).For("Click").To(vm => vm.C_Close);
        set.Apply();
    }
}
