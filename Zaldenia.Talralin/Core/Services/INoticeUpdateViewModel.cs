/*
 * An MvvmCross view model with one void callback, NoticeUpdated, which takes no arguments.
 */
using MvvmCross.ViewModels;

namespace Zaldenia.Talralin.Core.Services;

public interface INoticeUpdateViewModel : IMvxViewModel
{
    void NoticeUpdated();
}
