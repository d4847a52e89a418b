/*
 * Tests the paging and range-change behaviour of the core's observable collections.
 * PagedObservableCollection starts from a first page response and asks its fetch delegate for
 * later pages through its load-more command. ZaldeniaObservableCollection raises CollectionChanged
 * for range inserts, range removals and resets. The tests replay those events on a listener's own
 * copy to check that the copy stays in step with the list.
 */
using System.Collections;
using System.Collections.Specialized;
using Zaldenia.Core.Common;
using Xunit;

namespace Zaldenia.Tests.CoreServices;

public record Page(IEnumerable Items, int CurrentPage, int TotalPages) : IPaginationResponse;

public class PagedListTests
{
    /// <summary>
    /// Builds a two-item page for the given number. Every page reports three pages in total, so the
    /// load-more command is expected to stop offering itself after page 3.
    /// </summary>
    private static Page Rides(int page) => new(new[] { $"ride {page}a", $"ride {page}b" }, page, 3);

    [Fact]
    public async Task Load_more_fetches_the_next_page_until_the_last()
    {
        var asked = new List<int>();
        var list = new PagedObservableCollection<string>(Rides(1), page => { asked.Add(page); return Task.FromResult<IPaginationResponse>(Rides(page)); });

        // After each Execute the loop waits until the count has grown and IsLoading is false. The
        // next CanExecute check therefore sees the state after the finished page.
        while (list.C_LoadMore.CanExecute(null))
        {
            var count = list.Count;
            list.C_LoadMore.Execute();
            await Wait.For(() => list.Count > count && !list.IsLoading ? list : null);
        }

        // Page 1 came from the constructor, so the fetch delegate is expected to be asked only for
        // pages 2 and 3.
        Assert.Equal(new[] { 2, 3 }, asked);
        Assert.Equal(new[] { "ride 1a", "ride 1b", "ride 2a", "ride 2b", "ride 3a", "ride 3b" }, list);
        Assert.Equal(3, list.CurrentPage);
    }

    [Fact]
    public async Task A_reset_tells_the_listeners_and_the_ranges_say_where_they_changed()
    {
        var list = new ZaldeniaObservableCollection<string>(["a", "b", "c"]);
        var changes = new List<NotifyCollectionChangedEventArgs>();
        list.CollectionChanged += (s, e) => changes.Add(e);

        await list.InsertRange(["x", "y"], 1);
        await list.RemoveRange(["x", "y"]);
        await list.Reset(["d"]);

        Assert.Equal(new[] { "d" }, list);
        Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Add },
                     changes.Select(c => c.Action));
        // Inserting two items at index 1 reports NewStartingIndex 1, and removing the same two
        // reports OldStartingIndex 1. Reset(["d"]) is expected to raise a Reset followed by an Add
        // that starts at 0.
        Assert.Equal((1, 1, 0), (changes[0].NewStartingIndex, changes[1].OldStartingIndex, changes[3].NewStartingIndex));
    }

    [Fact]
    public async Task Removing_items_apart_or_not_in_the_list_leaves_a_listener_with_the_same_list()
    {
        var list = new ZaldeniaObservableCollection<string>(["a", "b", "c", "d"]);
        var seen = list.ToList();
        list.CollectionChanged += (s, e) =>
        {
            // The listener mirrors the list: on Reset it copies the list, otherwise it cuts
            // OldItems.Count entries at OldStartingIndex. Removing "a" and "c" from [a, b, c, d]
            // as one range starting at 0 would cut "a" and "b", so the expected [b, d] only holds
            // if non-adjacent removals arrive as correct separate ranges or as a reset.
            if (e.Action == NotifyCollectionChangedAction.Reset) seen = list.ToList();
            else seen.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
        };

        await list.RemoveRange(["a", "c"]);
        Assert.Equal(new[] { "b", "d" }, seen);
        // Removing an item that is not in the list must leave the listener's copy unchanged,
        // whatever event, if any, is raised.
        await list.RemoveRange(["x"]);
        Assert.Equal(new[] { "b", "d" }, seen);
    }
}
