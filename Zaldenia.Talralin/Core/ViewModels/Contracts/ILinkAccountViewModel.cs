/*
 * An MvvmCross view model whose UpdateLinkedAccounts returns a Task that callers can await.
 */
using MvvmCross.ViewModels;

namespace Zaldenia.Talralin.Core.ViewModels.Contracts;

public interface ILinkAccountViewModel : IMvxViewModel
{
    Task UpdateLinkedAccounts();
}
