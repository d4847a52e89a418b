/*
 * Abstract MvvmCross dialog fragment that turns its dialog window into a transparent, undimmed,
 * full-screen surface drawn behind the system bars. It builds an empty full-size RelativeLayout
 * and passes it to CreateView so the subclass can fill it. Window animations are switched off when
 * the dialog starts and when it is dismissed. By default, Dismiss also closes the bound view model
 * through the navigation service, so the view model ends with the dialog.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace Zaldenia.Android.Base.Mvx.Dialogs;

public abstract class BaseDialogFragment<TViewModel> : MvxDialogFragment<TViewModel>
    where TViewModel : class, IMvxViewModel
{
    private RelativeLayout? _view;
    private Context? _context;

    /// <inheritdoc />
    protected BaseDialogFragment()
    {
    }

    /// <inheritdoc />
    protected BaseDialogFragment(nint javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Called from OnCreateView with the empty root before it is returned, so any content a
    /// subclass adds here is what the dialog shows.
    /// </summary>
    protected abstract void CreateView(RelativeLayout view);

    /// <summary>
    /// When true, which is the default, Dismiss also closes ViewModel through
    /// IMvxNavigationService. Set it to false to dismiss only the dialog and leave the view model
    /// open.
    /// </summary>
    protected bool CloseOnDismiss = true;

    public override View? OnCreateView(
        LayoutInflater inflater,
        ViewGroup? container,
        Bundle? savedInstanceState)
    {
        // The binding context must exist before CreateView runs, so subclasses can set up bindings
        // there.
        this.EnsureBindingContextIsSet();
        _context = inflater.Context;

        // full screen dialog
        var window = Dialog?.Window;
        if (window != null)
        {
            // extend to status bar
            if (OperatingSystem.IsAndroidVersionAtLeast(30))
            {
                // On API 30 and later this lets content lay out behind the status and navigation
                // bars. Older versions get the same effect from the legacy layout flags below.
                window.SetDecorFitsSystemWindows(false);
            }
            else
            {
                window.DecorView.SystemUiVisibility =
                    (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
            }
#pragma warning disable CA1416
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
#pragma warning restore CA1416
            // A transparent background with no dimming leaves only the subclass content visible,
            // and the window is stretched to fill the screen.
            window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            window.ClearFlags(WindowManagerFlags.DimBehind);
            window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            var displayRectangle = new Rect();
            window.DecorView?.GetWindowVisibleDisplayFrame(displayRectangle);

            var attributes = window.Attributes;
            if (attributes != null)
            {
#pragma warning disable CA1416
                attributes.Flags |= WindowManagerFlags.Fullscreen;
#pragma warning restore CA1416
                attributes.Width = ViewGroup.LayoutParams.MatchParent;
                attributes.Height = ViewGroup.LayoutParams.MatchParent;
                attributes.VerticalMargin = 0;
                attributes.HorizontalMargin = 0;
                window.Attributes = attributes;
            }

            if (OperatingSystem.IsAndroidVersionAtLeast(28))
            {
                // On API 28 and later, Never keeps the window out of the display cutout area.
                window.Attributes!.LayoutInDisplayCutoutMode = LayoutInDisplayCutoutMode.Never;
            }
        }
        
        _view = new RelativeLayout(_context)
        {
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
        };

        CreateView(_view);
        // Not cancelable, so the back key and outside touches do not close the dialog. Closing
        // goes through Dismiss.
        Cancelable = false;

        return _view;
    }
    
    public override void OnStart()
    {
        // An animation resource of 0 removes the window's enter and exit animations.
        Dialog?.Window?.SetWindowAnimations(0);
        base.OnStart();
    }

    public override void Dismiss()
    {
        try
        {
            Dialog?.Window?.SetWindowAnimations(0);
            base.Dismiss();

            // The dialog is dismissed first. Only then is the view model closed, and only when
            // CloseOnDismiss is set.
            if (CloseOnDismiss)
            {
                MvvmCross.Mvx.IoCProvider!.Resolve<IMvxNavigationService>().Close(ViewModel, default);
            }
        }
        catch (System.Exception e)
        {
            // Any failure while dismissing or closing is printed to the console and swallowed, so
            // it does not reach the caller.
            System.Console.WriteLine(e);
        }
    }
}
