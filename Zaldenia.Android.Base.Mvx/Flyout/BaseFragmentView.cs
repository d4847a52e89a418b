/*
 * A layout that hosts three fragment containers stacked in a FrameLayout. The main content sits at
 * the bottom, and above it come the left panel and the right panel, each with its own background
 * view that fades with it. The side panels start one screen width off each edge and slide in or
 * out over 200 ms by animating their x. Their backgrounds fade between alpha 0 and 1 at the same
 * time. Opening one panel first closes the other, so at most one is open. The view's own touch
 * listener turns horizontal swipes, and taps on the uncovered strip, into toggle calls when the
 * finger lifts.
 */
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zaldenia.Android.Base.Mvx.Common;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.Utils;
using MvvmCross.Converters;

namespace Zaldenia.Android.Base.Mvx.Flyout;

public class BaseFragmentView : LinearLayout, View.IOnTouchListener
{
    private View? _flyoutLeftBackground;
    private View? _flyoutRightBackground;
    private const int ANIMATION_DURATION = 200;
    /// <summary>
    /// Read once at construction and used as the off-screen distance for both panels. It is not
    /// re-read later.
    /// </summary>
    private float _width = ScreenUtils.GetScreenWidth();
    private AndroidX.Fragment.App.FragmentContainerView? _left, _right, _main;
    /// <summary>
    /// Holds the raw X of the last Down event, not a distance.
    /// </summary>
    private float _displacementX;
    /// <summary>
    /// Which panel to toggle when the finger lifts, decided during Move. Unknown means no swipe
    /// direction was recorded.
    /// </summary>
    private Direction _direction = Direction.Unknown;

    public bool RightVisible { get; private set; }

    public bool LeftVisible { get; private set; }

    public BaseFragmentView(Context context)
        : base(context)
    {
        Init(context);
    }

    private void Init(Context context)
    {
        Orientation = Orientation.Vertical;

        var root = new FrameLayout(context)
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent)
        };

        // Each container gets its id from its name string through Id(), so fragment transactions
        // can target the container by that constant.
        _left = new AndroidX.Fragment.App.FragmentContainerView(context)
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent), 
            Id = Constants.FLYOUT_LEFT_VIEW.Id()
        };

        _main = new AndroidX.Fragment.App.FragmentContainerView(context)
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent), 
            Id = Constants.FLYOUT_MAIN_VIEW.Id()
        };

        _right = new AndroidX.Fragment.App.FragmentContainerView(context)
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent), 
            Id = Constants.FLYOUT_RIGHT_VIEW.Id()
        };

        _flyoutLeftBackground = new View(context)
        {
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
            Alpha = 0
        };

        _flyoutRightBackground = new View(context)
        {
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
            Alpha = 0
        };

        // The order of AddView sets the z-order: main at the bottom, each background directly
        // under its panel, and the right panel on top.
        root.AddView(_main);
        root.AddView(_flyoutLeftBackground);
        root.AddView(_left);
        // Parks the left panel a full screen width to the left. The right panel is parked a full
        // width to the right below.
        _left.SetX(-ScreenUtils.GetScreenWidth());

        root.AddView(_flyoutRightBackground);
        root.AddView(_right);
        _right.SetX(ScreenUtils.GetScreenWidth());
        
        this.AddView(root);

        SetOnTouchListener(this);
    }

    public global::Android.Graphics.Color FlyoutLeftBackground
    {
        set => _flyoutLeftBackground?.SetBackgroundColor(value);
    }

    public global::Android.Graphics.Color FlyoutRightBackground
    {
        set => _flyoutRightBackground?.SetBackgroundColor(value);
    }

    public void AnimateRight()
    {
        // Closes the left panel first, so the two panels are never open together.
        if (LeftVisible)
        {
            AnimateLeft();
        }

        // The flag flips before the animator is built, so the ternaries read the new state.
        // Example with width 1080: opening animates x from 1080 to 0, and closing animates it from
        // 0 to 1080.
        RightVisible = !RightVisible;
        
        var ox = ObjectAnimator.OfFloat(_right, "x",
            RightVisible ? _width : 0f,
            RightVisible ? 0f : _width);

        ox.SetDuration(ANIMATION_DURATION);
        ox.Start();
        AnimateFlyoutRightBackground();
    }

    public void AnimateLeft()
    {
        if (RightVisible)
        {
            AnimateRight();
        }

        LeftVisible = !LeftVisible;

        // Example with width 1080: opening animates x from -1080 to 0, and closing animates it
        // from 0 back to -1080.
        var ox = ObjectAnimator.OfFloat(_left, "x",
            LeftVisible ? -_width : 0f,
            LeftVisible ? 0f : -_width);

        ox.SetDuration(ANIMATION_DURATION);
        ox.Start();
        AnimateFlyoutLeftBackground();
    }

    public bool OnTouch(View? v, MotionEvent? e)
    {
        switch (e!.ActionMasked)
        {
            case MotionEventActions.Down:
                // Down records the start X and clears any earlier direction. Returning true claims
                // the gesture so the later Move and Up events reach this listener.
                _displacementX = e.RawX;
                _direction = Direction.Unknown;
                return true;

            case MotionEventActions.Move:

                // A rightward move opens the left panel, or closes the right one when it is open.
                // A leftward move opens the right panel, or closes the left one. A move toward an
                // already open panel's side leaves the direction unchanged.
                if (e.RawX - _displacementX > 0)
                {
                    if (!LeftVisible)
                    {
                        _direction = RightVisible ? Direction.Right : Direction.Left;
                    }
                }
                else
                {
                    if (!RightVisible)
                    {
                        _direction = LeftVisible ? Direction.Left : Direction.Right;
                    }
                }

                break;

            case MotionEventActions.Up:
                // A touch with no recorded swipe acts as a tap on the uncovered strip. Example
                // with width 1000: with the left panel open, a Down past x = 800 closes it, and
                // with the right panel open, a Down before x = 200 closes it.
                if (_direction == Direction.Unknown)
                {
                    if (LeftVisible && _displacementX > _width * 0.8f)
                    {
                        AnimateLeft();
                    }

                    if (RightVisible && _displacementX < _width * 0.2f)
                    {
                        AnimateRight();
                    }
                }

                switch (_direction)
                {
                    case Direction.Left:
                        AnimateLeft();
                        break;

                    case Direction.Right:
                        AnimateRight();
                        break;
                }

                break;
        }

        // Only Down returns true. Move, Up and any other action report the event as not consumed.
        return false;
    }

    private void AnimateFlyoutLeftBackground()
    {
        // Reads the flag its caller has already flipped, so the background fades to 1 when the
        // panel opens and to 0 when it closes.
        var isLeftOpen = LeftVisible;

        _flyoutLeftBackground?
            .Animate()?
            .Alpha(isLeftOpen ? 1 : 0)?
            .SetDuration(ANIMATION_DURATION);
    }

    private void AnimateFlyoutRightBackground()
    {
        var isRightOpen = RightVisible;

        _flyoutRightBackground?
            .Animate()?
            .Alpha(isRightOpen ? 1 : 0)?
            .SetDuration(ANIMATION_DURATION);
    }

    /// <summary>
    /// Close opened side navigation.
    /// </summary>
    public void DoContentNavigation()
    {
        // Each Animate call toggles a panel, so the flags are checked first to avoid opening a
        // closed panel.
        if (LeftVisible) AnimateLeft();
        if (RightVisible) AnimateRight();
    }

    /// <summary>
    /// The panel to toggle on finger up.
    /// </summary>
    private enum Direction
    {
        Left,
        Right,
        Unknown
    }
}
