/*
 * Builds a GradientDrawable with a fill colour, rounded corners and a border; Android measures the
 * radius and stroke width in pixels.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Zaldenia.Android.Utils
{
    public static class Drawables
    {
        /// <summary>A rounded background: filled, with a border.</summary>
        public static Drawable Background(Color fill, int radius, Color stroke, int strokeWidth)
        {
            var background = new GradientDrawable();
            background.SetColor(fill);
            background.SetCornerRadius(radius);
            background.SetStroke(strokeWidth, stroke);
            return background;
        }
    }
}
