/*
 * An ObservableCollection that adds, inserts and removes whole ranges with one collection-change
 * event instead of one per item. Each range method runs on the main thread and edits the inner
 * Items list directly to avoid per-item notices. It then raises change notices for Count and the
 * indexer, plus a single Add, Remove or Reset event.
 */
using Zaldenia.Core.Interactions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Zaldenia.Core.Common
{
    public class ZaldeniaObservableCollection<T> : ObservableCollection<T>
    {
        public ZaldeniaObservableCollection() : base() { }

        public ZaldeniaObservableCollection(IEnumerable<T> collection) : base(collection) { }

        public ZaldeniaObservableCollection(List<T> list) : base(list) { }

        public virtual async Task AddRange(IEnumerable<T> range)
        {
            // Appends by inserting at Count as it stands when this method is called.
            await InsertRange(range, Count);
        }

        public virtual async Task RemoveRange(IEnumerable<T> range)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                var rangeList = range?.ToList();
                // Null or empty input changes nothing and raises no events.
                if (rangeList == null || !rangeList.Any()) return;
                var startIndex = rangeList.Select(IndexOf).Min();
                // A Remove event with a start index is raised only when the items sit at
                // consecutive positions; otherwise a Reset is sent. Example: items at 2, 3 and 4
                // give Remove at 2. Items at 2 and 5, a duplicate, or an item not in the list
                // (index -1) give Reset.
                var isRange = startIndex >= 0 && rangeList.Select(IndexOf).OrderBy(i => i).SequenceEqual(Enumerable.Range(startIndex, rangeList.Count));

                foreach (var i in rangeList)
                {
                    Items.Remove(i);
                }

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(isRange ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, rangeList, startIndex) : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        public virtual async Task InsertRange(IEnumerable<T> range, int startIndex = 0)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                var rangeList = range?.ToList();
                if (rangeList == null || !rangeList.Any()) return;

                // Items go in one after another from startIndex, which must lie between 0 and
                // Count, or Insert throws.
                var index = startIndex;
                foreach (var i in rangeList)
                {
                    Items.Insert(index, i);
                    index++;
                }

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, rangeList, startIndex));
            });
        }

        public virtual async Task Reset(IEnumerable<T> range)
        {
            // Clear raises its own Reset event; the new items then arrive as a separate Add event,
            // or none if the range is empty.
            await MainThread.InvokeOnMainThreadAsync(this.Clear);
            await this.AddRange(range);
        }
    }
}
