using MvvmCross;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Services;
using Zaldenia.Talralin.Core.ViewModels;

namespace Zaldenia.Talralin.Core.Services;

/// <summary>Opens the app's general dialogs.</summary>
public class ViewService
{
    /// <summary>A dialog that lists the items; tapping a menu item runs its command.</summary>
    public void RaiseActionDialog(string title, IListItem[] items) =>
        Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>().Navigate(new ActionDialogViewModel(title, items));
}
