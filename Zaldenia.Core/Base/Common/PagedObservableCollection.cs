using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Common;
using System.Threading;
using System.Threading.Tasks;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Services.Contracts;

namespace Zaldenia.Core.Base.Common
{
    /// <inheritdoc cref="IPagedObservableCollection"/>
    public class PagedObservableCollection<T> : ZaldeniaObservableCollection<T>, IPagedObservableCollection, ITranslatable
    {
        /// <summary>
        /// Response which generated this collection
        /// </summary>
        public IPaginationResponse StartResponse { get; }
        /// <inheritdoc cref="IPagedObservableCollection.CurrentPage"/>
        public int CurrentPage { get; private set; }
        /// <summary>
        /// Func which is called on "Load more"
        /// </summary>
        protected Func<int, Task<IPaginationResponse>> LoadMoreFunc { get; }
        /// <summary>
        /// Command to load the next page from server
        /// </summary>
        public ZaldeniaCommand C_LoadMore { get; }

        /// <inheritdoc cref="IPagedObservableCollection.IsLoading"/>
        public bool IsLoading
        {
            get => _isLoading;
            protected set
            {
                _isLoading = value;
                // Raised even when the value is unchanged.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsLoading)));
            }
        }
        /// <summary>
        /// Gate to make sure only one task adds data to the collection at ones
        /// </summary>
        private SemaphoreSlim LoadMoreGate { get; } = new(1, 1);
        private bool _isLoading;

        /// <summary>
        /// Creates a paged observable collection
        /// </summary>
        /// <param name="serverResponse">Server resposne which generated this collection</param>
        /// <param name="loadMoreFunc">Func which is called on "Load more" with the next page number as paramter. Has to return the server response.</param>
        public PagedObservableCollection(IPaginationResponse serverResponse, Func<int, Task<IPaginationResponse>> loadMoreFunc) : base(serverResponse.Items.OfType<T>())
        {
            StartResponse = serverResponse;

            LoadMoreFunc = loadMoreFunc;

            // The next request asks for CurrentPage + 1.
            CurrentPage = serverResponse.CurrentPage;

            // Runs before the command is built, because the command's Text is read from T_LoadMore
            // once, below.
            this.SetTranslations();

            C_LoadMore = new ZaldeniaCommand(CanLoadMore, p =>
            {
                // Don't wait to release the UI if the task does not finish - fire and forget
                _ = Task.Run(() => DoLoadMore(p));
            })
            {
                Text = T_LoadMore
            };
        }

        /// <summary>
        /// Loads the next page
        /// </summary>
        /// <param name="obj">Command parameter</param>
        protected virtual async Task DoLoadMore(object obj)
        {
            // Wait for max 500ms - if we get no access then another "load more" task is already running
            if (!await LoadMoreGate.WaitAsync(500))
                return;

            // Show loading immediately
            // We could start both in parallel but this looks ugly - the loading indicator appears for no reason
            // We have to delay the task then

            try
            {
                IsLoading = true;
                await OnLoadingStarted();

                // Started before the fetch so it runs alongside it and keeps the indicator up at
                // least 501ms. That is just past the 500ms gate wait, so a tap during this time
                // gives up rather than queueing.
                var delayTask =  Task.Delay(501);

                var paginationResponse = await LoadMoreFunc(CurrentPage + 1);

                // A null response or null Items leaves CurrentPage as is, so the same page is
                // asked for again next time.
                if (paginationResponse?.Items != null)
                {
                    // Taken from the response rather than incremented, so the server's page number
                    // decides the next request.
                    CurrentPage = paginationResponse.CurrentPage;

                    // Add it all at ones on the end of the collection
                    // Bulk insert is extremely faster than doing it one by one
                    await AddRange(paginationResponse.Items.OfType<T>());

                    // Only awaited when items arrived; on a null response or an exception the
                    // indicator ends at once.
                    await delayTask;
                }

            }
            catch (Exception e)
            {
                // Errors are swallowed here since nothing awaits this task; if AppCenter is null
                // they are dropped.
                Modules.AppCenter?.TrackError(e);
            }
            finally
            {
                IsLoading = false;
                await OnLoadingEnded();

                // In finally so a failed fetch still frees the gate for later loads.
                LoadMoreGate.Release();
            }

        }

        /// <summary>
        /// Called when loading more data has started
        /// </summary>
        protected virtual Task OnLoadingStarted()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called when loading more data has ended
        /// </summary>
        protected virtual Task OnLoadingEnded()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Determines whether or not "Load more" can be called
        /// </summary>
        /// <param name="obj">Command parameter</param>
        protected virtual bool CanLoadMore(object obj) => LoadMoreFunc != null && CurrentPage < StartResponse.TotalPages;

        #region Interface implementation

        IEnumerable IPagedObservableCollection.Items => Items;
        #endregion

        [Translate("Common_LoadMore")]
        public string T_LoadMore { get; private set; }

    }
}
