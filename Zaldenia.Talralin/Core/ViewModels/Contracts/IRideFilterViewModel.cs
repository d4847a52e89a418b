/*
 * A generic MvvmCross view model that takes a BaseFilterViewModel with the same unconstrained
 * entity and filter-input types, and exposes a read-only ShouldApplyFilter flag.
 */
using Zaldenia.Talralin.Core.ViewModels.Filters.Contracts;
using MvvmCross.ViewModels;

namespace Zaldenia.Talralin.Core.ViewModels.Contracts;

public interface IRideFilterViewModel<TEntity, TFilterInput> : IMvxViewModel
{
    void ApplyFilter(BaseFilterViewModel<TEntity, TFilterInput> filter);

    bool ShouldApplyFilter { get; }
}
