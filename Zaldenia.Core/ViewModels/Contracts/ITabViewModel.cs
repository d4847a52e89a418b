/*
 * View model hosting a tab group: it exposes the group name and the selected tab, and is told the
 * attribute of the tab switched to.
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.ViewModels;
using MvvmCross.ViewModels;

namespace Zaldenia.Core.ViewModels.Contracts
{
    public interface ITabViewModel : IMvxViewModel
    {
        string GroupName { get; }

        IMvxViewModel SelectedTab { get; set; }

        void OnTabSwitched(TabViewModelAttribute selectedTabAttribute);
    }
}
