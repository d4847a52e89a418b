namespace Zaldenia.Android.Utils
{
    public static class GlideUtils
    {
        /// <summary>While a list scrolls, when its images load: always, only while the finger drags, or only once it settles.</summary>
        public enum ImageLoadingScrollConfiguration
        {
            /// <summary>
            /// Images load in every scroll state.
            /// </summary>
            ALWAYS,
            DRAGGING,
            SETTLING
        }
    }
}
