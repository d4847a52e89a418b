using Android.Content;
using Android.Views;

namespace Zaldenia.Android.UI
{
    public static partial class ViewBuilder
    {
        /// <summary>
        /// Creates a view of the given size with margin layout params (the parent it is added to turns them into its own kind);
        /// with a parent, the view is added to it.
        /// </summary>
        public static T CreateView<T>(Context context, int width, int height, ViewGroup parent = null) where T : View
        {
            // T needs a public constructor taking just a Context.
            var view = (T)Activator.CreateInstance(typeof(T), context);
            view.LayoutParameters = new ViewGroup.MarginLayoutParams(width, height);
            parent?.AddView(view);
            return view;
        }
    }
}
