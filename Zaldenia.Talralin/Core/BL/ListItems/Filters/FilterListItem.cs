using Zaldenia.Core.BL.List;
using Zaldenia.Core.Commands;
using Zaldenia.Talralin.Core.BL.Helpers;

namespace Zaldenia.Talralin.Core.BL.ListItems.Filters;

/// <summary>A filter as a list row: its title, and a tap that turns it on or off.</summary>
public class FilterListItem<T> : BaseListItem
{
    public FilterListItem(FilterItemHelper<T> helper)
    {
        Helper = helper;
        Id = helper.Id;
        Title = helper.Title;
        // Goes through Active, so the helper is set and the change is raised in one step.
        C_Toggle = new ZaldeniaCommand(p => Active = !Active);
    }

    public FilterItemHelper<T> Helper { get; }

    public bool Active
    {
        // The state lives in the helper, which does the filtering.
        get => Helper.Active;
        set
        {
            Helper.Active = value;
            RaisePropertyChanged();
        }
    }

    public ZaldeniaCommand C_Toggle { get; }
}
