/*
 * An observable collection that starts from one page of server results and appends further pages
 * on demand through a load-more command. The command can run while the current page is below the
 * total pages reported in the first response. Running it does the load on a worker task. A
 * one-slot semaphore lets only one load run at a time. Each load sets IsLoading with change
 * notices, calls hooks before and after, and logs failures instead of throwing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Services.Contracts;
using static Zaldenia.Core.Extensions;

namespace Zaldenia.Core.Common
{
    public class PagedObservableCollection<T> : ZaldeniaObservableCollection<T>, IPagedObservableCollection, ITranslatable
    {
        private bool _isLoading;

        public IPaginationResponse StartResponse { get; }

        public int CurrentPage { get; private set; }

        protected Func<int, Task<IPaginationResponse>> LoadMoreFunc { get; }

        public ZaldeniaCommand C_LoadMore { get; }

        public bool IsLoading
        {
            get => _isLoading;
            protected set
            {
                _isLoading = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(IsLoading)));
            }
        }

        private System.Threading.SemaphoreSlim LoadMoreGate { get; } = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// serverResponse must not be null; OfType drops any items that are not of type T.
        /// </summary>
        public PagedObservableCollection(IPaginationResponse serverResponse, Func<int, Task<IPaginationResponse>> loadMoreFunc) : base(serverResponse.Items.OfType<T>())
        {
            StartResponse = serverResponse;
            LoadMoreFunc = loadMoreFunc;
            CurrentPage = serverResponse.CurrentPage;

            this.SetTranslations();
            // Translations are set before the command is built, because T_LoadMore is read for its
            // text.
            C_LoadMore = new ZaldeniaCommand((o) => CanLoadMore(o), (p) => Task.Run(() => DoLoadMore(p))) { Text = T_LoadMore };
        }

        protected virtual async Task DoLoadMore(object obj)
        {
            // Waits up to 500 ms for a load already in progress; if it is still running, this call
            // returns without loading.
            if (!await LoadMoreGate.WaitAsync(500))
            {
                return;
            }
            try
            {
                IsLoading = true;
                await OnLoadingStarted();

                // Started before the request so that a successful load takes at least 501 ms in
                // total; it is not awaited when no items came back.
                var delayTask = Task.Delay(501);
                var result = await LoadMoreFunc(CurrentPage + 1);
                if (result?.Items != null)
                {
                    // The page number is taken from the response, not incremented. It stays
                    // unchanged when the result or its items are null.
                    CurrentPage = result.CurrentPage;
                    await AddRange(result.Items.OfType<T>());
                    await delayTask;
                }
            }
            catch (Exception exc)
            {
                Modules.AppCenter?.TrackError(exc);
            }
            finally
            {
                IsLoading = false;
                await OnLoadingEnded();
                LoadMoreGate.Release();
            }
        }

        protected virtual Task OnLoadingStarted() { return Task.CompletedTask; }
        protected virtual Task OnLoadingEnded() { return Task.CompletedTask; }

        protected virtual bool CanLoadMore(object obj)
        {
            // The limit comes from the first response only, so later responses cannot change it.
            // Example: page 2 of 3 can load more; page 3 of 3 cannot.
            return LoadMoreFunc != null && CurrentPage < StartResponse.TotalPages;
        }

        IEnumerable IPagedObservableCollection.Items => this.Items;

        [Attributes.Translate("Common_LoadMore")]
        public string T_LoadMore { get; private set; }
    }
}
