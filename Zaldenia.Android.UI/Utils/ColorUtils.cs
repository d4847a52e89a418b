using Android.Graphics;

namespace Zaldenia.Android.Utils
{
    public static class ColorUtils
    {
        /// <summary>The colour with its alpha set to the given percentage (0 = transparent, 100 = opaque).</summary>
        public static int SetTransparency(int color, int transparency)
        {
            var c = new Color(color);
            // Clamped to 0..100 and scaled to 0..255 with rounding: 50 gives 127.5, rounded to
            // 128.
            return new Color(c.R, c.G, c.B, (int)Math.Round(255 * Math.Clamp(transparency, 0, 100) / 100.0));
        }
    }
}
