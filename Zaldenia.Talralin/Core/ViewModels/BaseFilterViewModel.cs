using System.Collections.ObjectModel;
using MvvmCross.ViewModels;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Commands;
using Zaldenia.Talralin.Core.BL.Helpers;
using Zaldenia.Talralin.Core.BL.ListItems.Filters;
using Zaldenia.Talralin.Core.ViewModels.Contracts;

namespace Zaldenia.Talralin.Core.ViewModels;

/// <summary>
/// A filter screen: filters to turn on and off, one to clear them all, and apply, which hands the filter to the screen that opened it
/// (its parameter), or else back as the result, and closes.
/// </summary>
public abstract class BaseFilterViewModel<TEntity, TFilterInput> : AppViewModel<IRideFilterViewModel<TEntity, TFilterInput>>, IMvxViewModelResult<TFilterInput>
{
    protected BaseFilterViewModel()
    {
        // CreateFilters runs from this constructor, before any derived constructor body, so it
        // must not rely on state that such a body sets.
        Filters = CreateFilters().ToArray();
        // One list item per filter, in the same order.
        Items = new ObservableCollection<IListItem>(Filters.Select(f => new FilterListItem<TEntity>(f)));
        C_Reset = new ZaldeniaCommand(p => Reset()) { Text = T_Reset };
        FooterCommands = [new ZaldeniaCommand(p => Apply()) { Text = T_Apply }];
        Title = T_Filter;
    }

    protected IRideFilterViewModel<TEntity, TFilterInput> Parent { get; private set; }

    public FilterItemHelper<TEntity>[] Filters { get; }

    public ObservableCollection<IListItem> Items { get; }

    public ZaldeniaCommand C_Reset { get; }

    public ZaldeniaCommand[] FooterCommands { get; }

    public TaskCompletionSource<object> CloseCompletionSource { get; set; }

    /// <summary>
    /// Only Prepare sets Parent. When the screen is opened without a parameter, Parent stays null
    /// and Apply hands the filter back as the result.
    /// </summary>
    public override void Prepare(IRideFilterViewModel<TEntity, TFilterInput> parent) => Parent = parent;

    protected abstract IEnumerable<FilterItemHelper<TEntity>> CreateFilters();

    /// <summary>The filter for the server, from the filters that are on.</summary>
    public abstract TFilterInput CreateFilterInput();

    /// <summary>What the filters that are on keep of the items.</summary>
    public IEnumerable<TEntity> Filter(IEnumerable<TEntity> items) => Filters.Aggregate(items, (kept, filter) => filter.Filter(kept));

    private void Reset()
    {
        foreach (var item in Items.OfType<FilterListItem<TEntity>>())
            item.Active = false;
    }

    private async void Apply()
    {
        // With no CloseCompletionSource, nothing is handed back. TrySetResult ignores a second
        // apply. A parent that declines ShouldApplyFilter gets nothing, and the screen still
        // closes.
        if (Parent == null)
            CloseCompletionSource?.TrySetResult(CreateFilterInput());
        else if (Parent.ShouldApplyFilter)
            Parent.ApplyFilter(this);
        await NavigationService.Close(this);
    }

    #region Translations

    [Translate("Filter_Title")]
    public string T_Filter { get; private set; }

    [Translate("Filter_Reset")]
    public string T_Reset { get; private set; }

    [Translate("Filter_Apply")]
    public string T_Apply { get; private set; }

    #endregion
}
