/*
 * Keeps a list of registered tabs where each entry's position is also its menu item's id and
 * order, so index, id and list slot are one value. Registering a tab adds a menu entry. A
 * selection raises ItemSelected, which runs ShowTab: it pushes the index on a tab stack and has
 * the app's presenter show the tab's fragment. Closing selects the tab the stack gives back, and a
 * presentation change selects a tab by view model type.
 */
using Android.Content;
using AndroidX.Fragment.App;
using Google.Android.Material.BottomNavigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Zaldenia.Android.Base.Mvx.Attributes;
using Zaldenia.Android.Base.Mvx.ParcelData;
using Zaldenia.Android.Base.Mvx.Tabs;
using Zaldenia.Android.Base.Mvx.ViewPresenters;
using Zaldenia.Android.Base.Mvx.Views.Contracts;
using Zaldenia.Core.ViewModels;

namespace Zaldenia.Android.Base.Mvx.Views;

/// <summary>
/// Bottom navigation whose tabs are the view models the presenter registers: selecting a tab shows its fragment
/// through <see cref="BaseViewPresenter.ShowTabFragment"/>, closing one goes back to the tab shown before.
/// </summary>
public class ZaldeniaBottomNavigationView : BottomNavigationView, IZaldeniaBottomNavigationView
{
    /// <summary>
    /// Entries are only ever added, never reordered or removed, so an entry's index here stays its
    /// menu item id.
    /// </summary>
    private readonly List<(BottomNavigationViewInfoParcelable Info, MvxViewModelRequest Request)> _tabs = [];
    private readonly TabStack _tabStack = new();

    public ZaldeniaBottomNavigationView(Context context) : base(context)
    {
        ItemSelected += (sender, e) => ShowTab(e.Item.ItemId);
    }

    /// <summary>
    /// A view model type counts as registered only with the same tag, so one type may back several
    /// tabs under different tags.
    /// </summary>
    public bool DidRegisterViewModelType(Type viewModelType, ZaldeniaBottomNavigationPresentationAttribute attribute) =>
        _tabs.Any(t => t.Info.ViewModelType == viewModelType && t.Info.Tag == attribute.Tag);

    public void RegisterViewModelType(MvxViewModelRequest request, ZaldeniaBottomNavigationPresentationAttribute attribute)
    {
        var info = new BottomNavigationViewInfoParcelable
        {
            ViewModelType = request.ViewModelType,
            ViewType = attribute.ViewType,
            HostViewModelType = attribute.ActivityHostViewModelType,
            FragmentHostViewType = attribute.FragmentHostViewType,
            Index = _tabs.Count,
            BottomNavigationViewId = attribute.BottomNavigationViewId,
            FragmentContentId = attribute.FragmentContentId,
            Tag = attribute.Tag,
            IsMenuItem = 1
        };
        _tabs.Add((info, request));
        // The title is the Title of the request's view model instance if there is one, else the
        // type's name, e.g. HomeViewModel.
        var title = ((request as MvxViewModelInstanceRequest)?.ViewModelInstance as ViewModel)?.Title ?? request.ViewModelType.Name;
        Menu.Add(0, info.Index, info.Index, title);

        // The first registered tab becomes the selected one.
        if (_tabs.Count == 1)
            SelectedItemId = info.Index;
    }

    public void PopItemFromStack(IMvxViewModel model, ZaldeniaBottomNavigationPresentationAttribute attribute)
    {
        if (_tabStack.TryBack(out var tab))
            SelectedItemId = tab;
    }

    public void PerformChangePresentation(Type viewModelType)
    {
        // Matches by type only: when several tabs share a type, the first registered one wins,
        // whatever its tag.
        var index = _tabs.FindIndex(t => t.Info.ViewModelType == viewModelType);
        if (index >= 0)
            SelectedItemId = index;
    }

    private void ShowTab(int index)
    {
        var (info, request) = _tabs[index];
        // Pushed on every selection, so PopItemFromStack can go back through the order in which
        // tabs were shown.
        _tabStack.Push(index);
        var attribute = new ZaldeniaBottomNavigationPresentationAttribute(info.BottomNavigationViewId, info.FragmentContentId, info.HostViewModelType, info.FragmentHostViewType)
        {
            ViewType = info.ViewType,
            ViewModelType = info.ViewModelType,
            Tag = info.Tag
        };
        // The resolved presenter must be a BaseViewPresenter and the view's Context a
        // FragmentActivity, or these casts throw.
        var presenter = (BaseViewPresenter)MvvmCross.Mvx.IoCProvider.Resolve<IMvxViewPresenter>();
        presenter.ShowTabFragment(((FragmentActivity)Context).SupportFragmentManager, attribute, request);
    }
}
