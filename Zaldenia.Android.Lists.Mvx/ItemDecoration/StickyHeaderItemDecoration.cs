/*
 * Paints a copy of the current section header over the top of a BaseRecyclerView. A row is a
 * header when its view holder type, looked up through the view's BaseTemplateSelector, is one of
 * the given header types. On each draw the decoration finds the nearest header at or above the
 * topmost visible row, builds or reuses a holder for it, then binds and lays it out. It draws that
 * header pinned at the top, or pushed upwards when the next header row reaches its bottom edge.
 * The reused holder lives in CurrentHeader, which a full data change or any layout change of the
 * list empties.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Zaldenia.Android.Lists.Mvx.Helpers;
using MvvmCross.DroidX.RecyclerView;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;
using View = Android.Views.View;

namespace Zaldenia.Android.Lists.Mvx.ItemDecoration;
    public class StickyHeaderItemDecoration
        : RecyclerView.ItemDecoration, View.IOnLayoutChangeListener
    {
        private readonly BaseRecyclerView _parent;
        private readonly List<Type> _headerTypes;

        /// <summary>
        /// Holds two pairs when filled: the first carries the header's adapter position, the second
        /// its view holder.
        /// </summary>
        public List<Pair>? CurrentHeader = [];

        public StickyHeaderItemDecoration(BaseRecyclerView parent, Type headerType)
        {
            _parent = parent;
            _headerTypes = [headerType];
            Initialize();
        }

        public StickyHeaderItemDecoration(BaseRecyclerView parent, List<Type> headerTypes)
        {
            _parent = parent;
            _headerTypes = headerTypes;
            Initialize();
        }

        private void Initialize()
        {
            // The data observer is registered only if the adapter is already set when the
            // decoration is created, and it clears the cache on full data set changes only.
            _parent.GetAdapter()?.RegisterAdapterDataObserver(new Observer(() => { CurrentHeader = []; }));
            _parent.AddOnLayoutChangeListener(this);
        }

        private static void DrawHeader(Canvas c, View header, int paddingTop)
        {
            c.Save();
            c.Translate(0, paddingTop);
            header.Draw(c);
            c.Restore();
        }

        /// <summary>
        /// Clips to the header's band at the top and shifts the header so its bottom meets the next
        /// header's top. With a 60 pixel header, no top padding and the next header at 40, it is
        /// drawn from -20 to 40 and only 0 to 40 shows.
        /// </summary>
        private static void MoveHeader(Canvas c, View currentHeader, View nextHeader, int paddingTop)
        {
            c.Save();
            c.ClipRect(0, paddingTop, c.Width, paddingTop + currentHeader.Height);
            c.Translate(0, nextHeader.Top - currentHeader.Height);
            
            currentHeader.Draw(c);
            
            c.Restore();
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDrawOver(c, parent, state);
            
            // The row under the top-left corner of the padded area decides which section is
            // current.
            var topChild = parent.FindChildViewUnder(parent.PaddingLeft, parent.PaddingTop);
            if (topChild == null) return;
            
            var topChildPosition = parent.GetChildAdapterPosition(topChild);
            if (topChildPosition == -1)
                return;
            
            var currentHeader = GetHeaderViewForItem(topChildPosition, parent);
            if (currentHeader == null)
                return;
            
            // The header was laid out at the origin, so its Bottom is its height, and this value
            // is the y where its bottom edge sits on screen.
            var contactPoint = currentHeader.Bottom + parent.PaddingTop;
            var childInContact = GetChildInContact(parent, contactPoint);
            if (childInContact == null)
                return;

            // A header row touching that edge pushes the current header up; any other row leaves
            // it drawn in place.
            if (IsHeader(parent.GetChildAdapterPosition(childInContact!)))
            {
                MoveHeader(c, currentHeader, childInContact, parent.PaddingTop);
                return;
            }
            
            DrawHeader(c, currentHeader, parent.PaddingTop);
        }

        /// <summary>
        /// Returns the first child whose decorated bounds, margins included, span contactPoint,
        /// with the top inclusive and the bottom exclusive.
        /// </summary>
        private static View? GetChildInContact(RecyclerView parent, int contactPoint)
        {
            View? childInContact = null;
    
            for (var i = 0; i < parent.ChildCount; i++)
            {
                var child = parent.GetChildAt(i);

                var margin = new Rect();
                parent.GetDecoratedBoundsWithMargins(child, margin);
                
                if (margin.Bottom > contactPoint && margin.Top <= contactPoint)
                {
                    childInContact = child;
                    break;
                }
            }
        
            return childInContact;
        }

        private View? GetHeaderViewForItem(int itemPosition, RecyclerView? parent)
        {
            if (parent?.GetAdapter() == null)
                return null;

            var headerPosition = GetHeaderPositionForItem(itemPosition);
            if (headerPosition == -1)
                return null;
            
            var viewType = parent.GetAdapter()?.GetItemViewType(headerPosition);
            if (viewType == null)
                return null;
            
            // The cached holder is reused only when both the header position and its view type
            // still match; otherwise a new one is created.
            var holderForPosition = CurrentHeader?.Count == 2 && CurrentHeader?[0]?.Position == headerPosition && CurrentHeader?[1]?.View?.ItemViewType == viewType ? CurrentHeader?[1].View : null;
            
            holderForPosition ??= parent.GetAdapter()?.CreateViewHolder(parent, viewType.Value);
            if (holderForPosition != null)
            {
                // The holder is rebound and remeasured on every draw, because it is not a child of
                // the list and nothing else lays it out.
                parent.GetAdapter()?.OnBindViewHolder(holderForPosition, headerPosition);
                
                FixLayoutSize(parent, holderForPosition.ItemView); //need to fix poor layout
                
                //save view and position of current header
                CurrentHeader = [new Pair { Position = headerPosition }, new Pair { View = holderForPosition }];
            }
            
            return holderForPosition?.ItemView;
        }
        
        private bool IsHeader(int position)
        {
            var viewType = _parent.GetAdapter()!.GetItemViewType(position);
            var vh = (_parent?.ItemTemplateSelector as BaseTemplateSelector)?.GetViewHolderType(viewType);

            return vh != null && _headerTypes is { Count: > 0 } && _headerTypes.Contains(vh);
        }

        /// <summary>
        /// Walks backwards from the item itself to position 0. With headers at 0 and 5, item 7
        /// checks 7, 6 and 5 and returns 5; -1 means no header precedes the item.
        /// </summary>
        private int GetHeaderPositionForItem(int itemPosition)
        {
            var headerPosition = -1;
            var currentPosition = itemPosition;
            do
            {
                if (IsHeader(currentPosition))
                {
                    headerPosition = currentPosition;
                    break;
                }
                
                currentPosition -= 1;
            } while (currentPosition >= 0);
            
            return headerPosition;
        }

        public void OnLayoutChange(View? v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight,
            int oldBottom)
        {
            CurrentHeader = [];
        }

        private static void FixLayoutSize(ViewGroup? parent, View view)
        {
            // Width is the parent's width less its horizontal padding, applied through the view's
            // own width parameter. The parent height is passed as unspecified, so a wrap-content
            // header takes its natural height.
            var widthSpec = View.MeasureSpec.MakeMeasureSpec(parent!.Width, MeasureSpecMode.Exactly);
            var heightSpec = View.MeasureSpec.MakeMeasureSpec(parent.Height, MeasureSpecMode.Unspecified);

            var childWidthSpec = ViewGroup.GetChildMeasureSpec(widthSpec, parent.PaddingLeft + parent.PaddingRight, view.LayoutParameters.Width);
            var childHeightSpec = ViewGroup.GetChildMeasureSpec(heightSpec, parent.PaddingTop + parent.PaddingBottom, view.LayoutParameters.Height);
            
            view.Measure(childWidthSpec, childHeightSpec);
            view.Layout(0, 0, view.MeasuredWidth, view.MeasuredHeight);
        }

        /// <summary>
        /// Runs the given action only for OnChanged, not for the item range notifications.
        /// </summary>
        private class Observer : RecyclerView.AdapterDataObserver
        {
            private readonly Action _action;

            public Observer(Action action)
            {
                _action = action;
            }

            public override void OnChanged()
            {
                _action();
            }
        }

        public class Pair
        {
            public int Position { get; set; }
            public RecyclerView.ViewHolder? View { get; set; }
        }
    }
