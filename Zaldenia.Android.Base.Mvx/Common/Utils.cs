/*
 * Android UI helpers for tinting a SwitchCompat's thumb and track drawables with per-state color
 * lists and for hiding the soft keyboard.
 */
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Graphics.Drawable;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.Utils;
using Zaldenia.Core.UI;

namespace Zaldenia.Android.Base.Mvx.Common
{
    public static class Utils
    {
        /// <summary>
        /// Builds four colors in step with the four state rows of the array overload. The thumb
        /// uses check for the checked row and color for the rest. The track uses the same colors
        /// after ColorStateList-independent ColorUtils.SetTransparency with transparency, 30 by
        /// default.
        /// </summary>
        public static void SetColors(this SwitchCompat s, ZaldeniaColor color, ZaldeniaColor check, int transparency = 30)
        {
            int[] thumbColors = {
                color.ToColor(), color.ToColor(),
                check.ToColor(), color.ToColor()
            };

            int[] trackColors =
            {
                ColorUtils.SetTransparency(color.ToColor(),transparency),
                ColorUtils.SetTransparency(color.ToColor(),transparency),
                ColorUtils.SetTransparency(check.ToColor(),transparency),
                ColorUtils.SetTransparency(color.ToColor(),transparency)
            };

            SetColors(s, thumbColors, trackColors);
        }

        public static void HideKeyboard(this Context context)
        {
            var inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
            // The context must be an AppCompatActivity or the cast throws; when nothing has focus,
            // a new View is created so there is still an object to read a window token from.
            View view = ((AppCompatActivity)context).CurrentFocus ?? new View(context);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
        }

        public static void SetColors(this SwitchCompat s, int[] thumbColors, int[] trackColors)
        {
            // ColorStateList takes the first row the view's state matches, so order decides: a
            // disabled switch gets entry 0 whatever its checked state, an enabled unchecked one
            // entry 1, an enabled checked one entry 2.
            int[][] states =
            {
                new[] {-global::Android.Resource.Attribute.StateEnabled}, //disabled
                new[] {-global::Android.Resource.Attribute.StateChecked}, //unchecked
                new[] {global::Android.Resource.Attribute.StateChecked}, //checked
                new[] {-global::Android.Resource.Attribute.StatePressed}  // not pressed
            };
            // Both color arrays are read index by index against states, so each needs one color
            // per state row.
            DrawableCompat.SetTintList(DrawableCompat.Wrap(s.ThumbDrawable),new ColorStateList(states,thumbColors));  
            DrawableCompat.SetTintList(DrawableCompat.Wrap(s.TrackDrawable),new ColorStateList(states,trackColors));  
        }
  }
}
