/*
 * Turns the recycler view into a horizontal pager. A PagerSnapHelper snaps scrolling to one item
 * at a time. Each scroll callback checks which item is fully on screen and raises
 * OnPositionChanged only when that index differs from the last one reported.
 */
using System;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Zaldenia.Android.Lists.Mvx;
   public class BaseListViewPager : BaseRecyclerView
    {
        /// <summary>
        /// Starts at 0, so resting on the first item raises no event until another page has been
        /// reported.
        /// </summary>
        private int _lastPosition;
        public event EventHandler<int>? OnPositionChanged;

        public PagerSnapHelper Helper { get; set; } = new();

        public BaseListViewPager(Context context) : base(context)
        {
            Init(context);
        }

        private void Init(Context context)
        {
            OverScrollMode = OverScrollMode.Never;

            SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false));
            Helper.AttachToRecyclerView(this);
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            var currentPosition = ((LinearLayoutManager)GetLayoutManager()).FindFirstCompletelyVisibleItemPosition();
            // While a swipe leaves no item fully visible, the layout manager returns -1; that
            // value is skipped, as are repeats of the same page.
            if (currentPosition < 0 || currentPosition == _lastPosition)
                return;
            _lastPosition = currentPosition;

            OnPositionChanged?.Invoke(this, currentPosition);
        }
    }
