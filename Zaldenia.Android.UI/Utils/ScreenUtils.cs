using Android.App;

namespace Zaldenia.Android.Utils
{
    public static class ScreenUtils
    {
        /// <summary>The screen's width in pixels.</summary>
        public static int GetScreenWidth() => Application.Context.Resources.DisplayMetrics.WidthPixels;
    }
}
