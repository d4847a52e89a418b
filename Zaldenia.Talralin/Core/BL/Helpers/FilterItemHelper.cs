using Zaldenia.Talralin.Core.ViewModels;

namespace Zaldenia.Talralin.Core.BL.Helpers;

/// <summary>One filter of a filter screen: on or off, and what it keeps of a list.</summary>
public class FilterItemHelper<T>(AppViewModel parentViewModel, string id, string title, Func<IEnumerable<T>, IEnumerable<T>> filterFunc)
{
    public AppViewModel ParentViewModel { get; } = parentViewModel;

    public string Id { get; } = id;

    public string Title { get; } = title;

    /// <summary>
    /// Filter reads this on every call; while a null filterFunc is given, the items come back whole
    /// even when this is true.
    /// </summary>
    public virtual bool Active { get; set; }

    /// <summary>What the filter keeps of the items: all of them while it is off, or when it filters on the server only.</summary>
    public IEnumerable<T> Filter(IEnumerable<T> items) => Active && filterFunc != null ? filterFunc(items) : items;
}
