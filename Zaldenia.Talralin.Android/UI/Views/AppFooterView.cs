/*
 * A vertical strip with a divider of height 1 on top and a row of buttons under it. Setting
 * FooterCommands clears the row and adds an AppButton per command, each with weight 1, so three
 * commands give three buttons of a third of the width each. ShowDivider hides the divider with
 * Gone, so a hidden divider takes no space.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.UI;
using Zaldenia.Core.Commands;
using Zaldenia.Talralin.Android.UI.Elements.Buttons;
using Zaldenia.Talralin.Core.UI;

namespace Zaldenia.Talralin.Android.UI.Views;

/// <summary>The foot of a dialog: a divider, then a button per command.</summary>
public class AppFooterView : LinearLayout
{
    private readonly View _divider;
    private readonly LinearLayout _buttons;
    private ZaldeniaCommand[] _footerCommands;

    public AppFooterView(Context context) : base(context)
    {
        Orientation = Orientation.Vertical;
        _divider = ViewBuilder.CreateView<View>(context, ViewBuilder.Match, 1, this);
        _divider.SetBackgroundColor(Colors.Border.ToColor());
        _buttons = ViewBuilder.CreateView<LinearLayout>(context, ViewBuilder.Match, ViewBuilder.Wrap, this);
    }

    public bool ShowDivider
    {
        get => _divider.Visibility == ViewStates.Visible;
        set => _divider.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
    }

    public ZaldeniaCommand[] FooterCommands
    {
        get => _footerCommands;
        set
        {
            _footerCommands = value;
            _buttons.RemoveAllViews();
            // A null array clears the buttons and adds none.
            foreach (var command in value ?? [])
            {
                var button = ViewBuilder.CreateView<AppButton>(Context, 0, ViewBuilder.Wrap, _buttons);
                button.SetWeight(1);
                button.DataContext = command;
            }
        }
    }
}
