/*
 * Builds a screen as a vertical LinearLayout that fills the window and lets the subclass add its
 * header first. Only when HasItems is true does it append a BaseRecyclerView below the header for
 * the view model's items. CreateUi calls the hooks in a fixed order: AddHeader, then AddSelectors
 * once the list exists, then Bind last, so every view the subclass made is there to bind.
 * CreateBindingSet gives subclasses a binding set typed to this base class.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.Base.Mvx.Lifecycle;
using Zaldenia.Android.Lists.Mvx;
using Zaldenia.Android.UI;
using Zaldenia.Core.UI;
using Zaldenia.Core.ViewModels;
using Zaldenia.Talralin.Core.UI;

namespace Zaldenia.Talralin.Android.Screens.Base;

/// <summary>A screen with a header and, where it has items, a list under it.</summary>
public abstract class BaseListActivity<TViewModel> : BaseActivity<TViewModel> where TViewModel : ViewModel
{
    protected virtual int LayoutTopPadding => 0;

    protected virtual ZaldeniaColor ListBackgroundColor => Colors.White;

    /// <summary>Whether the screen shows its view model's items as a list.</summary>
    protected virtual bool HasItems => false;

    protected LinearLayout Layout { get; private set; }

    protected BaseRecyclerView List { get; private set; }

    protected override View InsetsLayout => null;

    protected override void CreateUi()
    {
        Layout = ViewBuilder.CreateView<LinearLayout>(this, ViewBuilder.Match, ViewBuilder.Match);
        Layout.Orientation = Orientation.Vertical;
        Layout.SetPadding(0, LayoutTopPadding, 0, 0);
        Layout.SetBackgroundColor(ListBackgroundColor.ToColor());
        SetContentView(Layout);
        AddHeader();
        // When HasItems is false, List stays null and AddSelectors is never called, so a Bind
        // override must not use List then.
        if (HasItems)
        {
            List = ViewBuilder.CreateView<BaseRecyclerView>(this, ViewBuilder.Match, ViewBuilder.Match);
            Layout.AddView(List);
            AddSelectors();
            // The list's rows bind against the screen's own binding context.
            List.BindingContext = BindingContext;
        }
        Bind();
    }

    protected virtual void AddHeader()
    {
    }

    protected virtual void AddSelectors()
    {
    }

    protected virtual void Bind()
    {
    }

    protected MvxFluentBindingDescriptionSet<BaseListActivity<TViewModel>, TViewModel> CreateBindingSet() => this.CreateBindingSet<BaseListActivity<TViewModel>, TViewModel>();
}
