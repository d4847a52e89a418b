/*
 * An MvvmCross view model with RefreshData, which returns void and so cannot be awaited.
 */
using MvvmCross.ViewModels;

namespace Zaldenia.Talralin.Core.ViewModels.Contracts;

public interface IDataViewModel : IMvxViewModel
{
    void RefreshData();
}
