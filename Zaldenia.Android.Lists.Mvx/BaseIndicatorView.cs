/*
 * Draws a centered horizontal row of dot views, one for each list item, and highlights one of
 * them. A subclass supplies the dot size and spacing. Circle and SelectedCircle must be assigned
 * before SetCount, because each dot takes its background when it is created. SetRecyclerView sizes
 * the row from the adapter's item count, and SetSelected moves the highlight afterwards.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Extensions;

namespace Zaldenia.Android.Lists.Mvx;
    public abstract class BaseIndicatorView(Context context) : LinearLayout(context)
    {
        public List<View> Dots;
        public abstract int Radius { get; set; }
        public abstract int Margin { get; set; }

        public GradientDrawable Circle;
        public GradientDrawable SelectedCircle;

        /// <summary>
        /// Clears the layout and rebuilds every dot. Radius is used as both width and height. Every
        /// dot except the last gets Margin on its right, so with count 3 and Margin 8 the right
        /// margins are 8, 8 and 0.
        /// </summary>
        public void SetCount(int count, int selected = 0)
        {
            SetGravity(GravityFlags.Center);
            RemoveAllViews();
            
            Dots = [];
            for (var c = 0; c < count; c++)
            {
                var dot = new View(Context)
                {
                    LayoutParameters =
                        new LayoutParams(Radius, Radius)
                };
                
                var lp = dot.LayoutParameters as LayoutParams;
                lp?.SetMargins(0, 0, c == count - 1 ? 0 : Margin, 0);
                
                dot.Background = c == selected ? SelectedCircle : Circle;
                AddView(dot);
                
                Dots.Add(dot);
            }
        }

        public void SetRecyclerView(BaseRecyclerView recyclerView)
        {
            // Count() here is the MvvmCross extension over the adapter's ItemsSource, and the row
            // is rebuilt with the first dot selected.
            var count = recyclerView.Adapter.ItemsSource.Count();
            SetCount(count);
        }

        /// <summary>
        /// Resets every dot to Circle, then highlights the dot at position, which must index into
        /// Dots as built by the last SetCount.
        /// </summary>
        public void SetSelected(int position)
        {
            if (!Dots.Any())
                return;
            
            foreach (var dot in Dots) 
                dot.Background = Circle;
            
            Dots[position].Background = SelectedCircle;
        }
    }
