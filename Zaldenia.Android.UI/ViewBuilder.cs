/*
 * Shorthand factories for Android views that default to filling the parent, with Wrap and Match
 * holding the platform's layout size constants for callers.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Zaldenia.Android.UI.ViewProperties;
using static Zaldenia.Android.UI.ViewBuilder;

namespace Zaldenia.Android.UI
{
    public static partial class ViewBuilder
    {
        public static int Wrap = ViewGroup.LayoutParams.WrapContent;
        public static int Match = ViewGroup.LayoutParams.MatchParent;

        /// <summary>
        /// Both overloads delegate to the four-argument overload with a null final argument: this
        /// one fills both dimensions, the next uses one size for width and height.
        /// </summary>
        public static T CreateView<T>(Context context) where T : View
        {
            return CreateView<T>(context, Match, Match, null);
        }

        public static T CreateView<T>(Context context, int size) where T : View
        {
            return CreateView<T>(context, size, size, null);
        }
    }
}
