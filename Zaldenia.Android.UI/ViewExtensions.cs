/*
 * Fluent helpers on Android views for visibility, dp-to-pixel conversion, RelativeLayout
 * alignment, LinearLayout weight, padding, margins and text styling. Layout helpers act only on
 * the view's current LayoutParameters, so they have an effect only once those exist and are of the
 * expected subtype; otherwise they return quietly. Single-side padding and margin setters read the
 * other three current values and write all four back.
 */
using Android.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Zaldenia.Android.UI.ViewProperties;

namespace Zaldenia.Android.UI
{
    public static class ViewExtensions
    {
        public static void Show(this View view)
        {
            view.Visibility = ViewStates.Visible;
        }

        public static void Hide(this View view)
        {
            // Invisible still reserves the view's space in layout, unlike Gone below, which
            // removes it from measurement.
            view.Visibility = ViewStates.Invisible;
        }

        public static void Gone(this View view)
        {
            view.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Uses the application context's display metrics, so the result follows the device
        /// density: at density 2.0, 16 dp gives 32 px.
        /// </summary>
        public static float DpToPx(this float dp)
        {
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Application.Context.Resources.DisplayMetrics);
        }

        public static int DpToPx(this int dp)
        {
            // The cast truncates, not rounds: at density 1.5, 3 dp is 4.5 px and returns 4.
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Application.Context.Resources.DisplayMetrics);
        }

        public static void CenterInParent(this View view)
        {
            // Skipped unless the parent is a RelativeLayout and the params cast succeeds.
            if (view.Parent is RelativeLayout)
            {
                (view.LayoutParameters as RelativeLayout.LayoutParams)?.AddRule(LayoutRules.CenterInParent);
            }
        }

        public static void AlignToParent(this View view, XAlign xAlign, YAlign yAlign)
        {
            if (!(view.Parent is RelativeLayout))
            {
                return;
            }

            // AddRule adds to the view's existing rules, so rules from earlier calls stay in place
            // alongside the new ones.
            switch (xAlign)
            {
                case XAlign.Left:
                    (view.LayoutParameters as RelativeLayout.LayoutParams)?.AddRule(LayoutRules.AlignParentLeft);
                    break;
                case XAlign.Right:
                    (view.LayoutParameters as RelativeLayout.LayoutParams)?.AddRule(LayoutRules.AlignParentRight);
                    break;
                case XAlign.Center:
                    (view.LayoutParameters as RelativeLayout.LayoutParams)?.AddRule(LayoutRules.CenterHorizontal);
                    break;
            }

            switch (yAlign)
            {
                case YAlign.Top:
                    (view.LayoutParameters as RelativeLayout.LayoutParams)?.AddRule(LayoutRules.AlignParentTop);
                    break;
                case YAlign.Bottom:
                    (view.LayoutParameters as RelativeLayout.LayoutParams)?.AddRule(LayoutRules.AlignParentBottom);
                    break;
                case YAlign.Center:
                    (view.LayoutParameters as RelativeLayout.LayoutParams)?.AddRule(LayoutRules.CenterVertical);
                    break;
            }
        }

        /// <summary>
        /// The weight is written only when the params are LinearLayout.LayoutParams, whichever side
        /// of the check passed.
        /// </summary>
        public static void SetWeight(this View view, float weight)
        {
            if (view is LinearLayout || view.Parent is LinearLayout)
            {
                (view.LayoutParameters as LinearLayout.LayoutParams)?.Weight = weight;
            }
        }

        /// <summary>
        /// Padding values are pixels, so dp values need DpToPx first.
        /// </summary>
        public static void SetPadding(this View view, int size)
        {
            view.SetPadding(size, size, size, size);
        }

        public static void SetPadding(this View view, int leftRight, int topBottom)
        {
            view.SetPadding(leftRight, topBottom, leftRight, topBottom);
        }

        public static void SetPaddingLeft(this View view, int left)
        {
            // Keeps the current top, right and bottom padding and replaces only the left.
            view.SetPadding(left, view.PaddingTop, view.PaddingRight, view.PaddingBottom);
        }

        public static void SetPaddingTop(this View view, int top)
        {
            view.SetPadding(view.PaddingLeft, top, view.PaddingRight, view.PaddingBottom);
        }

        public static void SetPaddingRight(this View view, int right)
        {
            view.SetPadding(view.PaddingLeft, view.PaddingTop, right, view.PaddingBottom);
        }

        public static void SetPaddingBottom(this View view, int bottom)
        {
            view.SetPadding(view.PaddingLeft, view.PaddingTop, view.PaddingRight, bottom);
        }

        /// <summary>
        /// Does nothing when the params are not MarginLayoutParams, including when they are null.
        /// </summary>
        public static void SetMargins(this View view, int left, int top, int right, int bottom)
        {
            (view.LayoutParameters as ViewGroup.MarginLayoutParams)?.SetMargins(left, top, right, bottom);
        }

        public static void SetMargins(this View view, int leftRight, int topBottom)
        {
            (view.LayoutParameters as ViewGroup.MarginLayoutParams)?.SetMargins(leftRight, topBottom, leftRight, topBottom);
        }

        public static void SetMargins(this View view, int size)
        {
            (view.LayoutParameters as ViewGroup.MarginLayoutParams)?.SetMargins(size, size, size, size);
        }

        public static void SetMarginLeft(this View view, int left)
        {
            // Reads the other three existing margins so only the left changes; without margin
            // params nothing is set.
            if (view.LayoutParameters is ViewGroup.MarginLayoutParams p)
            {
                view.SetMargins(left, p.TopMargin, p.RightMargin, p.BottomMargin);
            }
        }

        public static void SetMarginTop(this View view, int top)
        {
            if (view.LayoutParameters is ViewGroup.MarginLayoutParams p)
            {
                view.SetMargins(p.LeftMargin, top, p.RightMargin, p.BottomMargin);
            }
        }

        public static void SetMarginRight(this View view, int right)
        {
            if (view.LayoutParameters is ViewGroup.MarginLayoutParams p)
            {
                view.SetMargins(p.LeftMargin, p.TopMargin, right, p.BottomMargin);
            }
        }

        public static void SetMarginBottom(this View view, int bottom)
        {
            if (view.LayoutParameters is ViewGroup.MarginLayoutParams p)
            {
                view.SetMargins(p.LeftMargin, p.TopMargin, p.RightMargin, bottom);

            }
        }

        /// <summary>The text size in sp.</summary>
        public static void SetSize(this TextView view, float size)
        {
            // Sp units also scale with the user's font size setting, unlike dp.
            view.SetTextSize(ComplexUnitType.Sp, size);
        }

        /// <summary>
        /// Passes the typeface straight through; style flags are not changed here.
        /// </summary>
        public static void SetFont(this TextView view, global::Android.Graphics.Typeface typeface)
        {
            view.SetTypeface(typeface);
        }


    }
}
