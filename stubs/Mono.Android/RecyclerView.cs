// Stand-in for AndroidX.RecyclerView (Xamarin.AndroidX.RecyclerView): a list that really lays out its adapter's items. It makes a
// holder per view type, binds it to its position, places the items it shows one after the other along its layout manager's
// orientation, keeps the ones that scroll out for reuse (telling the adapter which holders were attached and detached), scrolls
// when dragged, snaps to pages, and draws its item decorations over its items.
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) => ItemView = itemView;

            public View ItemView { get; }
            public int ItemViewType { get; internal set; } = -1;
            internal int Position = -1;
            internal bool Invalid;
        }

        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<AdapterDataObserver> _observers = [];

            public abstract int ItemCount { get; }
            public virtual int GetItemViewType(int position) => 0;
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder) { }

            /// <summary>Makes a holder through OnCreateViewHolder and marks it with its view type.</summary>
            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                holder.ItemViewType = viewType;
                return holder;
            }

            public void BindViewHolder(ViewHolder holder, int position)
            {
                (holder.Position, holder.Invalid) = (position, false);
                OnBindViewHolder(holder, position);
            }

            public void NotifyDataSetChanged()
            {
                foreach (var observer in _observers.ToArray())
                    observer.OnChanged();
            }

            public void RegisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Add(observer);
            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Remove(observer);
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            /// <summary>
            /// Only drawing over the items is offered here; a decoration cannot inset items, unlike
            /// AndroidX, where GetItemOffsets adds space around each item.
            /// </summary>
            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state) { }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView;
        }

        public class State : Java.Lang.Object;

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }

        private class DataObserver(RecyclerView list) : AdapterDataObserver
        {
            public override void OnChanged() => list.DataChanged();
        }

        private readonly List<ItemDecoration> _decorations = [];
        private readonly List<OnScrollListener> _scrollListeners = [];
        private readonly List<ViewHolder> _attached = [], _pool = [];
        private readonly List<int> _sizes = [];
        private readonly DataObserver _observer;
        private Adapter _adapter;
        private LayoutManager _layout;
        private int _scroll;
        private bool _laying;
        private float _lastX, _lastY;
        internal PagerSnapHelper SnapHelper;

        public RecyclerView(Context context) : base(context) => _observer = new DataObserver(this);
        /// <summary>
        /// The attributes are ignored, so a layout manager named in XML is not created, unlike
        /// AndroidX, which reads it from the attributes.
        /// </summary>
        public RecyclerView(Context context, IAttributeSet attrs) : this(context) { }

        private bool Vertical => (_layout as LinearLayoutManager)?.Orientation != LinearLayoutManager.Horizontal;
        private int Extent => Vertical ? Height - PaddingTop - PaddingBottom : Width - PaddingLeft - PaddingRight;

        public Adapter GetAdapter() => _adapter;

        public void SetAdapter(Adapter adapter)
        {
            _adapter?.UnregisterAdapterDataObserver(_observer);
            foreach (var holder in _attached)
                Detach(holder);
            (_adapter, _scroll) = (adapter, 0);
            _attached.Clear();
            _pool.Clear();
            _sizes.Clear();
            _adapter?.RegisterAdapterDataObserver(_observer);
            Refresh();
        }

        public LayoutManager GetLayoutManager() => _layout;

        public void SetLayoutManager(LayoutManager layout)
        {
            // Setting the layout manager does not lay the items out again here, unlike AndroidX,
            // which requests a layout.
            _layout = layout;
            if (layout != null)
                layout.RecyclerView = this;
        }

        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);
        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);

        /// <summary>How far the items reach (all of them, one after the other), and how far they are scrolled.</summary>
        public int ComputeVerticalScrollRange() => Vertical ? Enumerable.Range(0, _adapter?.ItemCount ?? 0).Sum(SizeOf) : 0;
        public int ComputeVerticalScrollOffset() => Vertical ? _scroll : 0;

        public View FindChildViewUnder(float x, float y) =>
            Children.LastOrDefault(c => x >= c.Left && x <= c.Right && y >= c.Top && y <= c.Bottom);

        public int GetChildAdapterPosition(View child) => _attached.Find(h => h.ItemView == child)?.Position ?? -1;

        public void GetDecoratedBoundsWithMargins(View view, Rect outBounds)
        {
            var m = view.LayoutParameters as MarginLayoutParams;
            outBounds.Set(view.Left - (m?.LeftMargin ?? 0), view.Top - (m?.TopMargin ?? 0), view.Right + (m?.RightMargin ?? 0), view.Bottom + (m?.BottomMargin ?? 0));
        }

        public override bool CanScrollHorizontally(int direction) => !Vertical && Reach(direction) != 0;
        public override bool CanScrollVertically(int direction) => Vertical && Reach(direction) != 0;

        /// <summary>Moves the items by the distance along the orientation, as far as there are items to show; scroll listeners hear of it.</summary>
        public void ScrollBy(int x, int y)
        {
            var delta = Reach(Vertical ? y : x);
            if (delta == 0)
                return;
            _scroll += delta;
            Refresh();
            OnScrollChanged(0, 0, Vertical ? 0 : -delta, Vertical ? -delta : 0);
            foreach (var listener in _scrollListeners.ToArray())
                listener.OnScrolled(this, Vertical ? 0 : delta, Vertical ? delta : 0);
        }

        /// <summary>A drag scrolls the list where it may scroll; when the finger lifts, a snap helper brings the nearest page into place.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Move)
            {
                // Every move scrolls, with no touch slop and no fling afterwards, unlike AndroidX.
                var (dx, dy) = ((int)(_lastX - e.RawX), (int)(_lastY - e.RawY));
                if (Vertical ? CanScrollVertically(Math.Sign(dy)) : CanScrollHorizontally(Math.Sign(dx)))
                    ScrollBy(dx, dy);
            }
            else if (e.ActionMasked == MotionEventActions.Up && SnapHelper != null && _attached.Count > 0)
            {
                var nearest = _attached.MinBy(h => Math.Abs(Start(h) + Size(h.ItemView) / 2 - Extent / 2));
                // The item's start is moved to the list's start at once, and fling velocity plays
                // no part, unlike AndroidX's PagerSnapHelper, which smooth-scrolls the item's
                // centre to the list's centre.
                ScrollBy(Vertical ? 0 : Start(nearest), Vertical ? Start(nearest) : 0);
            }
            (_lastX, _lastY) = (e.RawX, e.RawY);
            return true;
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            foreach (var decoration in _decorations.ToArray())
                decoration.OnDrawOver(canvas, this, new State());
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (changed)
                _sizes.Clear();
            LayoutItems();
        }

        /// <summary>
        /// The offered size is taken in every mode, so a wrap_content list fills its space here,
        /// unlike AndroidX, which can measure its items to wrap them.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));

        internal int FirstCompletelyVisible() =>
            _attached.Find(h => Start(h) >= 0 && Start(h) + Size(h.ItemView) <= Extent)?.Position ?? -1;

        private int Start(ViewHolder holder) => Vertical ? holder.ItemView.Top - PaddingTop : holder.ItemView.Left - PaddingLeft;
        private int Size(View view) => Vertical ? view.MeasuredHeight : view.MeasuredWidth;

        private void DataChanged()
        {
            foreach (var holder in _attached.Concat(_pool))
                holder.Invalid = true;
            _sizes.Clear();
            Refresh();
        }

        /// <summary>Lays the items out again; in a window, as a frame of the whole window.</summary>
        private void Refresh()
        {
            if (RootView is Window.DecorViewGroup)
                RequestLayout();
            else
                LayoutItems();
        }

        /// <summary>How far the items can move by the distance: not before the first item, not past the last one.</summary>
        private int Reach(int delta)
        {
            if (delta <= 0)
                return Math.Max(delta, -_scroll);
            var end = 0;
            for (var position = 0; position < (_adapter?.ItemCount ?? 0) && end - _scroll - Extent < delta; position++)
                end += SizeOf(position);
            return Math.Clamp(end - _scroll - Extent, 0, delta);
        }

        private int SizeOf(int position)
        {
            if (position < _sizes.Count && _sizes[position] >= 0)
                return _sizes[position];
            _pool.Add(Obtain(position, []));
            return _sizes[position];
        }

        /// <summary>The holder for the position: the one shown there, else a kept one of its view type, else a new one; bound and measured.</summary>
        private ViewHolder Obtain(int position, List<ViewHolder> scrap)
        {
            var type = _adapter.GetItemViewType(position);
            // Kept holders are unlimited here, unlike AndroidX, whose recycled pool holds five per
            // view type by default.
            var holder = scrap.Find(h => h.Position == position && h.ItemViewType == type) ?? _pool.Find(h => h.ItemViewType == type);
            scrap.Remove(holder);
            _pool.Remove(holder);
            holder ??= _adapter.CreateViewHolder(this, type);
            if (holder.Invalid || holder.Position != position)
                _adapter.BindViewHolder(holder, position);
            var view = holder.ItemView;
            view.Measure(ItemSpec(Width - PaddingLeft - PaddingRight, view.LayoutParameters?.Width ?? LayoutParams.MatchParent, !Vertical),
                ItemSpec(Height - PaddingTop - PaddingBottom, view.LayoutParameters?.Height ?? LayoutParams.WrapContent, Vertical));
            while (_sizes.Count <= position)
                _sizes.Add(-1);
            _sizes[position] = Size(view);
            return holder;
        }

        private static int ItemSpec(int size, int dimension, bool scrolls) =>
            dimension >= 0 ? MeasureSpec.MakeMeasureSpec(dimension, MeasureSpecMode.Exactly)
            : scrolls && dimension == LayoutParams.WrapContent ? MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified)
            : MeasureSpec.MakeMeasureSpec(size, dimension == LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);

        /// <summary>Shows the items that fall within the list at its scroll: holders that leave are detached, new ones attached.</summary>
        private void LayoutItems()
        {
            // With no layout manager the items are still laid out, vertically, unlike AndroidX,
            // which skips layout until one is set.
            if (_adapter == null || Width == 0 || Height == 0 || _laying)
                return;
            _laying = true;
            try
            {
                Place();
            }
            finally
            {
                _laying = false;
            }
        }

        private void Place()
        {
            var count = _adapter.ItemCount;
            if (_sizes.Count > count)
                _sizes.RemoveRange(count, _sizes.Count - count);
            var scrap = _attached.ToList();
            var shown = new List<(ViewHolder Holder, int Start)>();
            for (int position = 0, start = -_scroll; position < count && start < Extent; position++)
            {
                if (position < _sizes.Count && _sizes[position] >= 0 && start + _sizes[position] <= 0)
                {
                    start += _sizes[position];
                    continue;
                }
                var holder = Obtain(position, scrap);
                if (start + _sizes[position] > 0)
                    shown.Add((holder, start));
                else
                    _pool.Add(holder);
                start += _sizes[position];
            }
            foreach (var holder in scrap)
                Detach(holder);
            _attached.Clear();
            for (var i = 0; i < shown.Count; i++)
            {
                var (holder, start) = shown[i];
                var view = holder.ItemView;
                var added = view.Parent == null;
                if (added)
                    AddView(view, i);
                var (x, y) = Vertical ? (PaddingLeft, PaddingTop + start) : (PaddingLeft + start, PaddingTop);
                view.Layout(x, y, x + view.MeasuredWidth, y + view.MeasuredHeight);
                _attached.Add(holder);
                if (added)
                    _adapter.OnViewAttachedToWindow(holder);
            }
        }

        private void Detach(ViewHolder holder)
        {
            RemoveView(holder.ItemView);
            _adapter.OnViewDetachedFromWindow(holder);
            _pool.Add(holder);
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0, Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        /// <summary>
        /// reverseLayout is ignored, so items never lay out from the end, unlike AndroidX.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) => Orientation = orientation;

        public int Orientation { get; set; }

        /// <summary>The position of the first item shown whole, or -1.</summary>
        public int FindFirstCompletelyVisibleItemPosition() => RecyclerView?.FirstCompletelyVisible() ?? -1;
    }

    /// <summary>Makes a list move by whole pages: when a drag ends, the item nearest the middle is scrolled into place.</summary>
    public class PagerSnapHelper : Java.Lang.Object
    {
        /// <summary>
        /// Any helper already set is replaced, and null throws, unlike AndroidX, which throws when
        /// another fling listener is set and takes null to detach.
        /// </summary>
        public void AttachToRecyclerView(RecyclerView recyclerView) => recyclerView.SnapHelper = this;
    }
}
