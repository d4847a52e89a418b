/*
 * Abstract MvvmCross fragment shown as a page of a TabLayout and ViewPager. It supplies its own
 * presentation attribute, built from resource-name strings that Id() turns into ints. OnCreateView
 * makes a vertical LinearLayout root, exposes it as View, and lets the subclass fill it in
 * CreateView. Bind runs once, on the first OnResume. When state is restored from a bundle, the tab
 * layout is restored from the child fragment manager.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.Base.Mvx.Utils;
using Zaldenia.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Zaldenia.Android.Base.Mvx.Lifecycle;

public abstract class BaseTabFragment<T> : BaseFragment<T>, ITabFragment, IMvxOverridePresentationAttribute where T : ViewModel
{
    protected LinearLayout? View;

    private bool _isBound;

    /// <summary>
    /// These are resource names, not ids. The ITabFragment members and the presentation attribute
    /// both convert them with Id(), so both get the same int.
    /// </summary>
    protected abstract string TabLayoutResourceId { get; }

    protected abstract string ViewPagerResourceId { get; }

    protected abstract Type? ActivityHostViewModelType { get; }

    protected abstract void CreateView();

    protected abstract void Bind();

    protected virtual Type? FragmentHostViewType => null;

    int ITabFragment.TabLayoutResourceId => TabLayoutResourceId.Id();

    int ITabFragment.ViewPagerResourceId => ViewPagerResourceId.Id();

    public override View? OnCreateView(
        LayoutInflater inflater,
        ViewGroup? container,
        Bundle? savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);
        // The binding context is set before CreateView, so the subclass can create bindings there.
        this.EnsureBindingContextIsSet();
        View = new LinearLayout(Context)
        {
            LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent),
            Orientation = Orientation.Vertical
        };

        CreateView();

        return View;
    }

    public override void OnViewStateRestored(Bundle? savedInstanceState)
    {
        base.OnViewStateRestored(savedInstanceState);

        // A null bundle means a fresh start rather than a recreation, so there is nothing to
        // restore.
        if (savedInstanceState is null)
        {
            return;
        }

        CoreUtils.TryRestoreTabLayout(ChildFragmentManager, View);
    }

    public override void OnResume()
    {
        // Binding happens before base.OnResume. _isBound prevents a second Bind when the fragment
        // resumes again.
        DoBind();
        base.OnResume();
    }

    private void DoBind()
    {
        if (_isBound)
        {
            return;
        }

        Bind();
        _isBound = true;
    }

    /// <summary>
    /// AddToBackStack is false, so presenting this tab adds no back-stack entry.
    /// </summary>
    public MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request) =>
        new MvxTabLayoutPresentationAttribute()
        {
            TabLayoutResourceId = TabLayoutResourceId.Id(),
            ViewPagerResourceId = ViewPagerResourceId.Id(),
            AddToBackStack = false,
            FragmentHostViewType = FragmentHostViewType,
            ActivityHostViewModelType = ActivityHostViewModelType
        };
}
