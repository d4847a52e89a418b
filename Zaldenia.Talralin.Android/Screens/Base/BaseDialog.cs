/*
 * Shared base for Talralin dialog fragments. CreateView builds a vertical white LinearLayout
 * centred in the root RelativeLayout and keeps it as Content. It then calls the subclass's
 * CreateUI and finally Bind, so bindings find the views CreateUI made. AddHeader appends to
 * Content a padded row with a title and a close icon.
 */
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Zaldenia.Android.Base.Mvx.Dialogs;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.UI;
using Zaldenia.Core.ViewModels;
using Zaldenia.Talralin.Core.UI;

namespace Zaldenia.Talralin.Android.Screens.Base;

/// <summary>A dialog: a white card that the screen fills (CreateUI), then binds to its view model (Bind).</summary>
public abstract class BaseDialog<TViewModel> : BaseDialogFragment<TViewModel> where TViewModel : ViewModel
{
    protected LinearLayout Content { get; private set; }

    protected override void CreateView(RelativeLayout view)
    {
        // Content is assigned before CreateUI runs, since subclasses and AddHeader add their views
        // to it.
        Content = ViewBuilder.CreateView<LinearLayout>(Context, ViewBuilder.Match, ViewBuilder.Wrap);
        Content.Orientation = Orientation.Vertical;
        Content.SetBackgroundColor(Colors.White.ToColor());
        view.AddView(Content);
        Content.CenterInParent();
        CreateUI();
        Bind();
    }

    protected abstract void CreateUI();

    /// <summary>A header row: the dialog's title and a close icon.</summary>
    protected (TextView Title, ImageView Close) AddHeader()
    {
        var header = ViewBuilder.CreateView<LinearLayout>(Context, ViewBuilder.Match, ViewBuilder.Wrap, Content);
        header.SetPadding(Dimensions.Padding);
        // A width of 0 with weight 1 lets the title take all the width the close icon leaves.
        var title = ViewBuilder.CreateView<TextView>(Context, 0, ViewBuilder.Wrap, header);
        title.SetWeight(1);
        title.SetSize(Dimensions.FontTitleSize);
        title.SetFont(Fonts.PrimaryFontBlack.ToFont());
        // Made without a parent and added by hand after the title, so it sits at the row's end.
        var close = ViewBuilder.CreateView<ImageView>(Context, Dimensions.IconSize);
        close.SetImageDrawable(Images.IconCloseDialog.ToDrawable());
        header.AddView(close);
        return (title, close);
    }

    protected virtual void Bind()
    {
    }

    /// <summary>
    /// Typed binding set for subclasses' Bind, with this dialog as the target.
    /// </summary>
    protected MvxFluentBindingDescriptionSet<BaseDialog<TViewModel>, TViewModel> CreateBindingSet() => this.CreateBindingSet<BaseDialog<TViewModel>, TViewModel>();
}
