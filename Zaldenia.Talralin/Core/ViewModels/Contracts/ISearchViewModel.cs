/*
 * Exposes a read-write search string and does not extend IMvxViewModel.
 */
namespace Zaldenia.Talralin.Core.ViewModels.Contracts;

public interface ISearchViewModel
{
    string SearchString { get; set; }
}
