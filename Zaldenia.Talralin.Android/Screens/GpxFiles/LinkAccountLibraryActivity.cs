/*
 * Shows a linked account's GPX file library as a list with a title header, loading further pages
 * as the user nears the bottom. Subclasses supply the view model, and Bind connects the list to
 * its Items and the header to its Title. A scroll listener added in AddSelectors passes positions
 * to OnScroll. OnScroll asks a paged Items collection to load more once the position passes a
 * threshold, and uses _isLoadingMore to avoid repeated requests.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Zaldenia.Talralin.Android.Common.Listeners;
using Zaldenia.Talralin.Android.Screens.Base;
using Zaldenia.Talralin.Android.UI.Sections;
using Zaldenia.Talralin.Android.UI.ViewHolders;
using Zaldenia.Talralin.Core.BinderSetters;
using Zaldenia.Talralin.Core.BL.ListItems;
using Zaldenia.Talralin.Core.UI;
using Zaldenia.Talralin.Core.ViewModels.GpxFiles;
using Zaldenia.Talralin.Server.Shared.BL;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Zaldenia.Android.UI;
using Zaldenia.Android.Utils;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Core.Common;
using Zaldenia.Core.UI;
using Zaldenia.Talralin.Android.UI.Views;
using MvvmCross.Binding.BindingContext;

namespace Zaldenia.Talralin.Android.Screens.GpxFiles
{
    public abstract class LinkAccountLibraryActivity<TViewModelType> : BaseListActivity<TViewModelType>
        where TViewModelType : LinkedAccountLibraryViewModel
    {
        /// <summary>
        /// Set when a load-more request is sent, and cleared once scrolling moves back above the
        /// threshold.
        /// </summary>
        private Boolean _isLoadingMore;

        protected override Int32 LayoutTopPadding => ViewExtensions.DpToPx(64);
        protected override ZaldeniaColor ListBackgroundColor => Colors.Background;
        protected override Boolean HasItems => true;
        private TextView _title;

        protected override void AddSelectors()
        {
            // With no list, setup stops here, so clipping and the scroll listener are skipped as
            // well.
            if (List == null)
				return;

			List
                .AddSelector(typeof(TitleListView), typeof(TitleListItem))
                .AddSelector(typeof(GpxFileView), typeof(GpxFile))
                ;

            Layout.SetClipChildren(true);
            Layout.SetClipToPadding(true);
            
            List.AddOnScrollListener(
                new GlideOnRecyclerViewScrollListener(
                    position => { OnScroll(position); },
                    GlideUtils.ImageLoadingScrollConfiguration.SETTLING));
        }

        protected override void AddHeader()
        {
            var row = ViewBuilder.CreateView<LinearLayout>(this, ViewBuilder.Match, ViewBuilder.Wrap);
            row.SetPadding(Dimensions.Padding);
            row.SetGravity(GravityFlags.CenterVertical | GravityFlags.Left);
            Layout.AddView(row);
            
            _title = ViewBuilder.CreateView<TextView>(this, ViewBuilder.Wrap);
            _title.SetFont(Fonts.PrimaryFontBlack.ToFont());
            _title.SetSize(Dimensions.FontHeaderSize);
            _title.SetTextColor(Colors.Text.ToColor());
            row.AddView(_title);
        }

        protected override void Bind()
        {
            base.Bind();

            var set = CreateBindingSet();
            set.Bind(List).For(v => v.ItemsSource).To(vm => vm.Items);
            set.Bind(_title).For(ViewBinder.TextProperty).To(vm => vm.Title);
            set.Apply();
        }
        
        private void OnScroll(Single position)
        {
            if (ViewModel?.Items == null || ViewModel.Items.Count == 0)
                return;
            
            var pagedObservableCollection = ViewModel.Items as IPagedObservableCollection;
            // Stops once the last page is loaded. If Items is not a paged collection, the lifted
            // comparison involves null and is false, so the code goes on, but the later load call
            // then does nothing.
            if (pagedObservableCollection?.StartResponse?.CurrentPage >= pagedObservableCollection?.StartResponse?.TotalPages)
                return;

            var scrollRange = List?.ComputeVerticalScrollRange();
            // The threshold is the scroll range minus twice the layout height; with a range of
            // 5000 and a height of 1000, positions above 3000 trigger loading.
            var layoutHeight = Layout.Height * 2;
            var maxScrollY = scrollRange - layoutHeight;
            
            if (position > maxScrollY)
            {
                // Returns only while a request is pending and still loading; if a load finishes
                // past the threshold, the next scroll event asks for another page.
                if (_isLoadingMore && pagedObservableCollection?.IsLoading == true)
                    return;
                
                _isLoadingMore = true;

                (ViewModel.Items as IPagedObservableCollection)?.C_LoadMore?.Execute();
            }
            else
            {
                // Also reached when the list is missing, because comparing with a null threshold
                // is false.
                _isLoadingMore = false;
            }
        }
    }
}
