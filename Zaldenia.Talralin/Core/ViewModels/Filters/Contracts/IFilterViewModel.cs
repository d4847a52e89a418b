/*
 * Exposes a nullable club id as a string, plus a ResetButtons call.
 */
using MvvmCross.ViewModels;

namespace Zaldenia.Talralin.Core.ViewModels.Filters.Contracts;

public interface IFilterViewModel
{
    string? ClubId { get; }

    void ResetButtons();
}
