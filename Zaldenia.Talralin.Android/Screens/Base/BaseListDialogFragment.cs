/*
 * Fills the dialog's Content in order: the header hook, then a list sized to its items, the
 * subclass's AddSelectors, and the footer hook, so the footer sits under the list. Bind ties Title
 * to the view model's Title. It ties the list to a property named Items, looked up by name because
 * TViewModel is only known to be a ViewModel. Close asks MvvmCross navigation to close this
 * dialog's view model.
 */
using Android.Widget;
using MvvmCross;
using MvvmCross.Navigation;
using Zaldenia.Android.Lists.Mvx;
using Zaldenia.Android.UI;
using Zaldenia.Core.ViewModels;

namespace Zaldenia.Talralin.Android.Screens.Base;

/// <summary>A dialog with a header (its title and close icon), the view model's Items as a list, and a footer.</summary>
public abstract class BaseListDialogFragment<TViewModel> : BaseDialog<TViewModel> where TViewModel : ViewModel
{
    protected TextView Title { get; set; }

    protected ImageView CloseIcon { get; set; }

    protected BaseRecyclerView List { get; private set; }

    protected override void CreateUI()
    {
        CreateHeader();
        List = ViewBuilder.CreateView<BaseRecyclerView>(Context, ViewBuilder.Match, ViewBuilder.Wrap);
        Content.AddView(List);
        AddSelectors();
        List.BindingContext = BindingContext;
        CreateFooter();
    }

    protected virtual void CreateHeader()
    {
    }

    protected virtual void CreateFooter()
    {
    }

    protected abstract void AddSelectors();

    protected override void Bind()
    {
        var set = CreateBindingSet();
        set.Bind(Title).For(v => v.Text).To(vm => vm.Title);
        set.Bind(List).For(v => v.ItemsSource).To("Items");
        set.Apply();
    }

    protected void Close() => Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close(ViewModel);
}
