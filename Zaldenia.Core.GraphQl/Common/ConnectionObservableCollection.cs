/*
 * Observable list, seeded from a Connection's edge nodes, that grows page by page. LoadMore passes
 * the last known cursor to the supplied function and appends the items it returns. It then takes
 * over the cursor of the returned collection, which starts at that collection's own last edge. A
 * semaphore lets only one load run at a time.
 */
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Core.GraphQl.BL.Contracts;
using System.Collections.ObjectModel;

namespace Zaldenia.Core.GraphQl.Common
{
    public class ConnectionObservableCollection<T> : ObservableCollection<T>
        where T : IQlEntity
    {
        public Connection<T> Connection { get; }
        protected Func<string, Task<ConnectionObservableCollection<T>>> LoadMoreFunction { get; }
        protected string? CurrentCursor { get; set; }

        public bool CanLoadMore { get; protected set; } = true;

        private SemaphoreSlim LoadGate = new SemaphoreSlim(1, 1);

        public ConnectionObservableCollection(
            Connection<T> connection,
            Func<string, Task<ConnectionObservableCollection<T>>> loadMoreFunc)
            : base(connection.Edges.Select(i => i.Node))
        {
            Connection = connection;
            LoadMoreFunction = loadMoreFunc;
            // This is null when there are no edges, but LoadMore never sends it in that case
            // because it loads only when items exist.
            CurrentCursor = connection.Edges.LastOrDefault()?.Cursor;
        }

        /// <summary>
        /// Loads additional items
        /// </summary>
        /// <returns>If there are more items to load</returns>
        public virtual async Task<bool> LoadMore()
        {
            if (!CanLoadMore)
                return CanLoadMore;

            try
            {
                await LoadGate.WaitAsync();

                if (Items.Any())
                {
                    var extraItems = await LoadMoreFunction(CurrentCursor!);

                    CurrentCursor = extraItems.CurrentCursor;
                    foreach (var item in extraItems)
                        Add(item);

                    // An empty page ends loading: CanLoadMore becomes false, and later calls
                    // return at once.
                    CanLoadMore = extraItems.Any();
                    return CanLoadMore;
                }
            }
            finally
            {
                LoadGate.Release();
            }

            // Reached only when the list is empty; loading then stays switched off for good.
            CanLoadMore = false;
            return CanLoadMore;
        }
    }
}
