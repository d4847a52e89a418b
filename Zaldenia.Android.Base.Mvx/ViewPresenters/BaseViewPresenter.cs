/*
 * Presents MvvmCross view models on Android, adding bottom-navigation tab handling and replacing
 * the framework's view-pager show and close logic. Each custom show method first resolves a host,
 * either a fragment found by view type or the current activity. It then finds the container,
 * bottom navigation view or ViewPager inside that host, and throws when a required view is
 * missing. When the host activity is not the one in front, the request is stored as PendingRequest
 * and the host activity is shown instead. Bottom-navigation views call back into ShowTabFragment
 * to run the fragment transaction for each tab.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Zaldenia.Android.Base.Mvx.Attributes;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.Base.Mvx.Views.Contracts;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Presenters.Hints;
using MvvmCross.ViewModels;
using Serilog;
using static Zaldenia.Core.Modules;

namespace Zaldenia.Android.Base.Mvx.ViewPresenters;

public class BaseViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : MvxAndroidViewPresenter(androidViewAssemblies)
{
    protected override void ShowIntent(Intent intent, Bundle? bundle)
    {
        // The condition is false when there is no current activity or its application does not
        // implement IBaseApplication, so the intent then goes out unchanged.
        if ((CurrentActivity?.Application as IBaseApplication)?.ClearStack ?? false)
        {
            // These flags start the activity as the root of a new task and remove every activity
            // already in it. The flag is reset straight after, so only this one intent clears the
            // stack.
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask); // https://stackoverflow.com/a/46122871/4154684
            ((IBaseApplication)CurrentActivity!.Application!).ClearStack = false;
        }

        base.ShowIntent(intent, bundle);
    }

    /// <summary>
    /// All presentation attributes must be be registered here.
    /// </summary>
    public override void RegisterAttributeTypes()
    {
        // Register your other presentation attributes here..
        base.RegisterAttributeTypes();

        // Custom presentation attributes
        AttributeTypesToActionsDictionary.Register<ZaldeniaBottomNavigationPresentationAttribute>(ShowBottomNavigationFragment, CloseBottomNavigationFragment);
    }

    // Notes: the logic implemented below is due to the nature how MvxAttributeViewPresenter is registered i.e. by ViewModels & their attributes 
    // i.e. if one has a MvxFragment with Zaldenia presentation attribute i.e. [ZaldeniaBottomNavigationPresentationAttribute] it will need the custom handling
    protected virtual Task<bool> ShowBottomNavigationFragment(Type type, ZaldeniaBottomNavigationPresentationAttribute attribute, MvxViewModelRequest request)
    {  
        // Throws ArgumentNullException when type, attribute or request is null.
        ValidateArguments(type, attribute, request);
        // With no host named at all, the attribute is pointed at the current activity's view model
        // type, so the activity branch below handles it.
        if (attribute.FragmentHostViewType == null && attribute.ActivityHostViewModelType == null)
        {
            attribute.ActivityHostViewModelType = GetCurrentActivityViewModelType();
        }

        FrameLayout? containerView = null;
        IZaldeniaBottomNavigationView? zaldeniaBottomNavigationView = null;
        // If the host fragment or its View is missing, both lookups stay null. That ends in one of
        // the exceptions below unless the activity branch finds the views.
        if (attribute.FragmentHostViewType != null)
        {
            var hostView = GetFragmentByViewType(attribute.FragmentHostViewType)?.View;
            containerView = hostView?.FindViewById<FrameLayout>(attribute.FragmentContentId);
            zaldeniaBottomNavigationView = hostView?.FindViewById<Google.Android.Material.BottomNavigation.BottomNavigationView>(attribute.BottomNavigationViewId) as IZaldeniaBottomNavigationView;
        }

        // This runs after the fragment branch, so when both hosts are set the activity's container
        // replaces the fragment's. The navigation view is replaced only when the activity has a
        // matching one.
        if (attribute.ActivityHostViewModelType != null)
        {
            var currentActivityType = GetCurrentActivityViewModelType();
            // The tab cannot be placed yet. The request is kept as PendingRequest, the host
            // activity is launched, and false reports that nothing was shown.
            if (attribute.ActivityHostViewModelType != currentActivityType)
            {
                PendingRequest = request;
                ShowHostActivity(attribute);
                return Task.FromResult(false);
            }

            if (CurrentActivity.IsActivityAlive())
            {
                containerView = CurrentActivity!.FindViewById<FrameLayout>(attribute.FragmentContentId);

                // A BottomNavigationView that does not implement IZaldeniaBottomNavigationView is
                // ignored here and leads to the exception below.
                if (CurrentActivity.FindViewById<Google.Android.Material.BottomNavigation.BottomNavigationView>(attribute.BottomNavigationViewId) is IZaldeniaBottomNavigationView result)
                {
                    zaldeniaBottomNavigationView = result;
                }
            }
        }

        if (containerView == null)
        {
            throw new MvxException("FragmentContainer of type FrameLayout not found");
        }

        if (zaldeniaBottomNavigationView == null)
        {
            throw new MvxException("BottomNavigationView not found or does not implement IZaldeniaBottomNavigationView");
        }

        // Both branches report success. A view model type the navigation view already registered
        // causes no new registration. Otherwise RegisterViewModelType takes over, which per the
        // ShowTabFragment summary leads back into that method.
        if (zaldeniaBottomNavigationView.DidRegisterViewModelType(request.ViewModelType, attribute))
        {
            return Task.FromResult(true);
        }
        else
        {
            zaldeniaBottomNavigationView.RegisterViewModelType(request, attribute);
            return Task.FromResult(true);
        }
    }

    protected virtual Task<bool> CloseBottomNavigationFragment(IMvxViewModel model, ZaldeniaBottomNavigationPresentationAttribute attribute)
    {
        // Closing tries a fragment transaction on the current fragment manager first. Only if that
        // fails does it fall back to finishing the whole activity.
        ValidateArguments(attribute);
        if (CurrentFragmentManager != null && TryPerformCloseFragmentTransaction(CurrentFragmentManager, attribute))
        {
            // The navigation view is looked up on the activity only. A tab hosted in a fragment
            // still closes, but no item is popped from the navigation stack.
            if (CurrentActivity.FindViewById<Google.Android.Material.BottomNavigation.BottomNavigationView>(attribute.BottomNavigationViewId) is IZaldeniaBottomNavigationView navigationView)
            {
                navigationView.PopItemFromStack(model, attribute);
            }

            return Task.FromResult(true);
        }
        else if (CurrentActivity.IsActivityAlive())
        {
            CurrentActivity!.Finish();
            return Task.FromResult(true);
        }

        // Reached when no fragment could be closed and the activity is gone or finishing.
        return Task.FromResult(false);
    }

    /// <summary>
    /// Public extension point to show a specific view pager fragment in a bottom navigation view.
    /// 
    /// NOTE: This override specifically used within <see cref="ZaldeniaBottomNavigationView"/>'s
    ///       <see cref="ZaldeniaBottomNavigationView.RegisterViewModelType(MvxViewModelRequest, ZaldeniaBottomNavigationPresentationAttribute)"/>.
    ///       It overrides & re-implements <see cref="ShowViewPagerFragment(Type, MvxViewPagerFragmentPresentationAttribute, MvxViewModelRequest)"/>.
    /// 
    /// NOTE: Using "fragmentManager" instead of "FragmentManager" for naming convention as we are using the "fragmentManager" as the child fragment manager
    ///       rather than the <see cref="MvxAndroidViewPresenter.FragmentManager"/> implemented by <see cref="MvxViewPresenter"/> itself i.e. child
    ///       fragment manager != <see cref="MvxAndroidViewPresenter.FragmentManager"/>, see: https://issuetracker.google.com/issues/37080253#comment1
    /// </summary>
    public void ShowTabFragment(FragmentManager fragmentManager, ZaldeniaBottomNavigationPresentationAttribute attribute, MvxViewModelRequest request)
    {
        ValidateArguments(attribute, request);
        ArgumentNullException.ThrowIfNull(fragmentManager);

        // The tag identifies the fragment for both the cache lookup and the back stack. Without an
        // explicit Tag, the view type's Java name is used.
        var fragmentTag = attribute.Tag ?? attribute.ViewType.FragmentJavaName();

        IMvxFragmentView? fragment = null;
        if (attribute.IsCacheableFragment)
        {
            // Cached fragments are reused only for cacheable attributes. The cast throws if the
            // tagged fragment does not implement IMvxFragmentView.
            fragment = (IMvxFragmentView?)fragmentManager.FindFragmentByTag(fragmentTag);
        }

        if (fragment == null && attribute.ViewType != null)
        {
            fragment = CreateFragment(fragmentManager, attribute, attribute.ViewType);
        }

        // Throws when no cached fragment was found and no ViewType was given to create one.
        var mvxFragment = fragment?.ToFragment();
        if (mvxFragment == null)
        {
            throw new MvxException("Fragment " + fragmentTag + " is null. Cannot perform Fragment Transaction.");
        }

        // An instance request carries a ready view model, which is attached directly to the
        // fragment.
        if (request is MvxViewModelInstanceRequest instanceRequest)
        {
            fragment!.ViewModel = instanceRequest.ViewModelInstance;
        }

        var arguments = new Bundle();
        // The serialized request goes into the arguments under the MvvmCross request key. If there
        // is no serializer or the result is empty, the arguments bundle stays empty.
        var serializedRequest = NavigationSerializer?.Serializer.SerializeObject(request);

        if (!string.IsNullOrEmpty(serializedRequest))
        {
            arguments.PutString("__mvxViewModelRequest", serializedRequest);
        }

        // A fragment that already has arguments, for example a reused cached one, gets its
        // existing bundle cleared and refilled instead of a new bundle assigned.
        if (mvxFragment.Arguments == null)
        {
            mvxFragment.Arguments = arguments;
        }
        else
        {
            mvxFragment.Arguments.Clear();
            mvxFragment.Arguments.PutAll(arguments);
        }

        var transaction = fragmentManager.BeginTransaction();
        // Hook order: OnBeforeFragmentChanging runs before the back-stack entry is added,
        // OnFragmentChanging runs before fragments are hidden or added, and OnFragmentChanged runs
        // after the commit.
        OnBeforeFragmentChanging(transaction, mvxFragment, attribute, request);

        if (attribute.AddToBackStack)
        {
            transaction.AddToBackStack(fragmentTag);
        }

        OnFragmentChanging(transaction, mvxFragment, attribute, request);
        // Every other fragment in the same container is hidden rather than removed, so switching
        // tabs keeps their state. Fragments in other containers are left alone.
        foreach (var existingFragment in fragmentManager.Fragments)
        {
            if (existingFragment != null && !ReferenceEquals(existingFragment, mvxFragment) && existingFragment.Id == attribute.FragmentContentId)
            {
                transaction.Hide(existingFragment);
            }
        }

        // An already-added fragment is only shown. A new one is added under its tag, so a later
        // cacheable lookup by that tag can find it.
        if (mvxFragment.IsAdded)
        {
            transaction.Show(mvxFragment);
        }
        else
        {
            transaction.Add(attribute.FragmentContentId, mvxFragment, fragmentTag);
        }

        // See for more info regarding CommitAllowingStateLoss and its drawbacks https://stackoverflow.com/a/10262456/1133…
        transaction.CommitAllowingStateLoss();

        // The commit is not executed immediately, so this hook runs before the transaction has
        // taken effect.
        OnFragmentChanged(transaction, mvxFragment, attribute, request);
    }

    public override Task<bool> ChangePresentation(MvxPresentationHint hint)
    {
        ArgumentNullException.ThrowIfNull(hint);

        // Page hints for view models with the bottom-navigation attribute are handled here. Any
        // other hint, or one that cannot be handled, goes to the base presenter.
        if (hint is MvxPagePresentationHint pageHint && TryPerformBottomNavigationBarPresentation(pageHint))
        {
            return Task.FromResult(true);
        }

        return base.ChangePresentation(hint);
    }

    /// <summary>
    /// Custom/overridden logic for bottom navigation for the purposes and use cases implemented in our framework but overriden outside the scope of Mvx (unsupported use case)
    /// </summary>
    protected virtual bool TryPerformBottomNavigationBarPresentation(MvxPagePresentationHint hint)
    {
        // The request exists only to look up the presentation attribute for the hinted view model.
        var request = new MvxViewModelRequest(hint.ViewModel);
        if (GetPresentationAttribute(request) is not ZaldeniaBottomNavigationPresentationAttribute attribute)
        {
            return false;
        }

        // A fragment host is tried first. If the fragment, its View or a matching navigation view
        // is missing, the activity host is still checked.
        if (attribute.FragmentHostViewType != null && GetFragmentByViewType(attribute.FragmentHostViewType)?.View?.FindViewById<Google.Android.Material.BottomNavigation.BottomNavigationView>(attribute.BottomNavigationViewId) is IZaldeniaBottomNavigationView hostedView)
        {
            hostedView.PerformChangePresentation(hint.ViewModel);
            return true;
        }

        if (attribute.ActivityHostViewModelType != null)
        {
            var currentActivityType = GetCurrentActivityViewModelType();
            // Unlike ShowBottomNavigationFragment, this does not launch the host activity. It
            // reports false, and the base presenter handles the hint.
            if (attribute.ActivityHostViewModelType != currentActivityType)
            {
                return false;
            }

            if (CurrentActivity.IsActivityAlive())
            {
                if (CurrentActivity!.FindViewById<Google.Android.Material.BottomNavigation.BottomNavigationView>(attribute.BottomNavigationViewId) is IZaldeniaBottomNavigationView result)
                {
                    result.PerformChangePresentation(hint.ViewModel);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Custom logic to retain the currently active fragment i.e. the <see cref="MvxCachingFragmentStatePagerAdapter.FragmentsInfo"/>
    /// </summary>
    protected override Task<bool> ShowViewPagerFragment(Type view, MvxViewPagerFragmentPresentationAttribute attribute, MvxViewModelRequest request)
    {
        ValidateArguments(view, attribute, request);
        // Defaults to the current activity as host, as in ShowBottomNavigationFragment.
        if (attribute.FragmentHostViewType == null && attribute.ActivityHostViewModelType == null)
        {
            attribute.ActivityHostViewModelType = GetCurrentActivityViewModelType();
        }

        ViewPager? viewPager = null;
        FragmentManager? fragmentManager = null;

        if (attribute.FragmentHostViewType != null)
        {
            var hostFragment = GetFragmentByViewType(attribute.FragmentHostViewType);
            // A missing host fragment is recorded as a tracked event and reported as false instead
            // of throwing. A host fragment without a View throws instead.
            if (hostFragment == null)
            {
                AppCenter?.TrackEvent($"[{nameof(Zaldenia)}.{nameof(Android)}.{nameof(Base)}.{nameof(Mvx)}] Fragment not found for {attribute.FragmentHostViewType?.Name}; returning false");

                return Task.FromResult(false);
            }

            if (hostFragment.View == null)
            {
                throw new MvxException("Fragment.View is null. Please consider calling Navigate later in your code", attribute.FragmentHostViewType.Name);
            }

            viewPager = hostFragment.View.FindViewById<ViewPager>(attribute.ViewPagerResourceId);
            // Pages hosted in a fragment are managed by that fragment's child fragment manager.
            fragmentManager = hostFragment.ChildFragmentManager;
        }

        // When both hosts are set, this branch replaces the fragment's ViewPager and manager. The
        // manager is taken even if the activity is not alive.
        if (attribute.ActivityHostViewModelType != null)
        {
            var currentActivityType = GetCurrentActivityViewModelType();
            if (attribute.ActivityHostViewModelType != currentActivityType)
            {
                PendingRequest = request;
                ShowHostActivity(attribute);
                return Task.FromResult(false);
            }

            if (CurrentActivity.IsActivityAlive())
            {
                viewPager = CurrentActivity!.FindViewById<ViewPager>(attribute.ViewPagerResourceId);
            }

            fragmentManager = CurrentFragmentManager;
        }

        if (viewPager == null)
        {
            throw new MvxException("ViewPager not found");
        }

        var fragmentTag = attribute.Tag ?? attribute.ViewType.FragmentJavaName();
        var fragmentInfo = new MvxViewPagerFragmentInfo(attribute.Title, fragmentTag, attribute.ViewType, request);
        // Pages accumulate in order. Showing tabs A and then B on the same pager gives
        // FragmentsInfo [A, B]. A pager with no caching adapter, or a different adapter type, gets
        // a new adapter holding only this page.
        if (viewPager.Adapter is MvxCachingFragmentStatePagerAdapter adapter)
        {
            adapter.FragmentsInfo.Add(fragmentInfo);
            adapter.NotifyDataSetChanged();
        }
        else
        {
            viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(fragmentManager, new List<MvxViewPagerFragmentInfo>() { fragmentInfo });
        }

        return Task.FromResult(true);
    }

    /// <summary>
    /// Custom logic to remove a view pager fragment based on attribute -> as opposed to viewModel hence binding to IMvxViewModel viewModel rather than
    /// MvxViewModel
    /// </summary>
    protected override Task<bool> CloseViewPagerFragment(IMvxViewModel viewModel, MvxViewPagerFragmentPresentationAttribute attribute)
    {
        ValidateArguments(attribute);

        ViewPager? viewPager = null;
        FragmentManager? fragmentManager;

        // Unlike ShowViewPagerFragment, the activity is used only when no fragment host is set.
        if (attribute.FragmentHostViewType != null)
        {
            var hostFragment = GetFragmentByViewType(attribute.FragmentHostViewType);
            if (hostFragment == null)
            {
                AppCenter?.TrackEvent($"[{nameof(Zaldenia)}.{nameof(Android)}.{nameof(Base)}.{nameof(Mvx)}] Fragment not found for {attribute.FragmentHostViewType?.Name}; returning false");

                return Task.FromResult(false);
            }

            // The host fragment's View is assumed to be present here.
            viewPager = hostFragment.View!.FindViewById<ViewPager>(attribute.ViewPagerResourceId);
            fragmentManager = hostFragment.ChildFragmentManager;
        }
        else
        {
            if (CurrentActivity.IsActivityAlive())
            {
                viewPager = CurrentActivity!.FindViewById<ViewPager>(attribute.ViewPagerResourceId);
            }

            fragmentManager = CurrentFragmentManager;
        }

        // Closing needs the caching adapter, because its FragmentsInfo list is where the page is
        // found and removed.
        if (viewPager?.Adapter is MvxCachingFragmentStatePagerAdapter adapter && fragmentManager != null)
        {
            var transaction = fragmentManager.BeginTransaction();

            // The page is located from the attribute, not from the view model instance.
            var fragmentInfo = FindFragmentInfoFromAttribute(attribute, adapter);
            if (fragmentInfo != null)
            {
                var fragment = fragmentManager.FindFragmentByTag(fragmentInfo.Tag);

                // The page info is removed from the adapter before NotifyDataSetChanged, so the
                // pager drops that page. The fragment is removed only if the manager still holds
                // one with that tag.
                adapter.FragmentsInfo.Remove(fragmentInfo);
                if (fragment != null)
                {
                    transaction.Remove(fragment);
                }
                transaction.CommitAllowingStateLoss();

                adapter.NotifyDataSetChanged();
                OnFragmentPopped(transaction, fragment!, attribute);
                return Task.FromResult(true);
            }
        }

        // Reached when the pager, caching adapter, manager or matching page is missing.
        return Task.FromResult(false);
    }

    // Helpers/custom extensions designed for reuse
    private static void ValidateArguments(Type view, MvxBasePresentationAttribute attribute, MvxViewModelRequest? request)
    {
        // The overloads chain: view, then attribute, then request. Each one throws
        // ArgumentNullException naming the null argument.
        if (view == null)
        {
            throw new ArgumentNullException("view");
        }

        ValidateArguments(attribute, request);
    }

    private static void ValidateArguments(MvxBasePresentationAttribute attribute, MvxViewModelRequest? request)
    {
        ValidateArguments(attribute);
        ValidateArguments(request);
    }
    
    protected static void ValidateArguments(MvxBasePresentationAttribute attribute)
    {
        if (attribute == null)
        {
            throw new ArgumentNullException("attribute");
        }
    }

    private static void ValidateArguments(MvxViewModelRequest? request)
    {
        if (request == null)
        {
            throw new ArgumentNullException("request");
        }
    }
}
