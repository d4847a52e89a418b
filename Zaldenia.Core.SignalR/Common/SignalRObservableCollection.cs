/*
 * Mirrors another observable collection into this one. A SetListenerSource call subscribes to the
 * source and builds the OnAdd and OnRemove delegates. Each later source change is marshalled to
 * the main thread and filtered by model type. Removals then run through OnRemove and additions
 * through OnAdd. One overload lets callers override adding and removing, while the other keeps
 * source order among items of the same type. RemoveListenerSource unsubscribes and clears the
 * delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.SignalR.Attributes;
using Microsoft.Maui.ApplicationModel;

namespace Zaldenia.Core.SignalR.Common
{
    public class SignalRObservableCollection<T> : ObservableCollection<T> where T : IListItem
    {
        public INotifyPropertyChanged? ViewModel { get; set; }
        public INotifyCollectionChanged? CollectionSource { get; private set; }
        public Action<IListItem>? OnAdd { get; private set; }
        public Action<IListItem>? OnRemove { get; private set; }
        public Action? OnUpdate { get; private set; }

        public SignalRObservableCollection() : base() { }

        public SignalRObservableCollection(IEnumerable<T> items) : base(items) { }

        /// <summary>
        /// A null source returns without subscribing. Otherwise onAdd and onRemove replace the
        /// default append and remove-by-Id steps, and onUpdate runs after either one.
        /// </summary>
        public void SetListenerSource(INotifyCollectionChanged source, Action<IListItem>? onAdd = null, Action<IListItem>? onRemove = null, Action? onUpdate = null)
        {
            if (source == null)
            {
                return;
            }

            CollectionSource = source;
            source.CollectionChanged += Source_CollectionChanged;

            OnAdd = p =>
            {
                (onAdd ?? (i => Add((T)i)))(p);
                onUpdate?.Invoke();
            };

            OnRemove = p =>
            {
                (onRemove ?? (i => this.Where(i => i.Id == p.Id).ToArray().ToList().ForEach(i => Remove(i))))(p);
                onUpdate?.Invoke();
            };
        }

        public void SetListenerSource(INotifyCollectionChanged source, Action onUpdate)
        {
            CollectionSource = source;
            source.CollectionChanged += Source_CollectionChanged;
            OnUpdate = onUpdate;

            OnAdd = (i) =>
            {
                var sourceList = source as IEnumerable<T>;
                // Finds the first existing item with exactly the new item's runtime type, which
                // marks where that type's block starts.
                var firstT = Items.FirstOrDefault(p => p.GetType() == i.GetType());

                if (sourceList != null && firstT != null)
                {
                    var itemsList = Items.ToList();
                    int currentT = itemsList.IndexOf(firstT);
                    int newT = sourceList.ToList().IndexOf((T)i);

                    // Position is the block start plus the item's index in the source; for
                    // example, a block at 3 and a source index of 2 give 5. Without a block or an
                    // enumerable source, the item is appended instead.
                    Insert(currentT + newT, (T)i);
                }
                else
                {
                    Add((T)i);
                }

                OnUpdate?.Invoke();
            };

            OnRemove = (item) =>
            {
                var itemsToRemove = Items.OfType<T>()
                    .Where(i => i.Id == item.Id)
                    .ToArray();
                foreach (var itemToRemove in itemsToRemove)
                {
                    Remove(itemToRemove);
                }

                OnUpdate?.Invoke();
            };
        }

        public void RemoveListenerSource()
        {
            CollectionSource?.CollectionChanged -= Source_CollectionChanged;

            OnAdd = null;
            OnRemove = null;
            OnUpdate = null;
        }

        private void Source_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Uses the Type from SignalRTypeAttribute on T when it is present, otherwise T
                // itself, and items of other types are skipped.
                var modelType = typeof(T).GetCustomAttribute<SignalRTypeAttribute>()?.Type ?? typeof(T);

                // Old items are handled before new ones, so a Replace event removes by Id and then
                // adds.
                foreach (var model in e.OldItems?.OfType<IListItem>().Where(modelType.IsInstanceOfType) ?? [])
                {
                    OnRemove?.Invoke(model);
                }

                foreach (var model in e.NewItems?.OfType<IListItem>().Where(modelType.IsInstanceOfType) ?? [])
                {
                    OnAdd?.Invoke(model);
                }
            });
        }
    }
}
