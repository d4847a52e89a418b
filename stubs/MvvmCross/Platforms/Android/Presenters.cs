// Stand-in for MvvmCross's attribute presenters (MvvmCross.Presenters, MvvmCross.Platforms.Android.Presenters): each view's
// presentation attribute picks how its view model is shown and closed on Android: as an activity (an intent to the device),
// a fragment in its host's container, a dialog fragment, or a page of a view pager.
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Presenters.Attributes
{
    public abstract class MvxBasePresentationAttribute : Attribute
    {
        public Type ViewType { get; set; }
        public Type ViewModelType { get; set; }
    }
}

namespace MvvmCross.Presenters
{
    /// <summary>A view that decides its presentation attribute per request.</summary>
    public interface IMvxOverridePresentationAttribute
    {
        MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request);
    }

    public class MvxPresentationAttributeAction
    {
        public Func<Type, MvxBasePresentationAttribute, MvxViewModelRequest, Task<bool>> ShowAction { get; set; }
        public Func<IMvxViewModel, MvxBasePresentationAttribute, Task<bool>> CloseAction { get; set; }
    }

    public static class MvxPresentationAttributeDictionaryExtension
    {
        public static void Register<TMvxPresentationAttribute>(this IDictionary<Type, MvxPresentationAttributeAction> attributeTypesToActionsDictionary,
            Func<Type, TMvxPresentationAttribute, MvxViewModelRequest, Task<bool>> showAction,
            Func<IMvxViewModel, TMvxPresentationAttribute, Task<bool>> closeAction) where TMvxPresentationAttribute : MvxBasePresentationAttribute =>
            attributeTypesToActionsDictionary[typeof(TMvxPresentationAttribute)] = new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => showAction(view, (TMvxPresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => closeAction(viewModel, (TMvxPresentationAttribute)attribute),
            };
    }
}

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MvxFragmentPresentationAttribute : MvxBasePresentationAttribute
    {
        public Type ActivityHostViewModelType { get; set; }
        public Type FragmentHostViewType { get; set; }
        public int FragmentContentId { get; set; } = global::Android.Resource.Id.Content;
        public bool AddToBackStack { get; set; }
        public bool IsCacheableFragment { get; set; }
        public string Tag { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxDialogFragmentPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public bool Cancelable { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxViewPagerFragmentPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public string Title { get; set; }
        public int ViewPagerResourceId { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxTabLayoutPresentationAttribute : MvxViewPagerFragmentPresentationAttribute
    {
        public int TabLayoutResourceId { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    using MvvmCross.Platforms.Android;

    public interface IMvxAndroidViewPresenter : IMvxViewPresenter { }

    public class MvxAndroidViewPresenter : MvxViewPresenter, IMvxAndroidViewPresenter
    {
        public const string LaunchDataKey = "MvxLaunchData";
        public const string RequestKey = "__mvxViewModelRequest";
        private Dictionary<Type, MvxPresentationAttributeAction> _attributeTypesToActionsDictionary;
        private IMvxNavigationSerializer _navigationSerializer;

        public MvxAndroidViewPresenter(IEnumerable<System.Reflection.Assembly> androidViewAssemblies)
        {
            AndroidViewAssemblies = androidViewAssemblies;
            if (Mvx.IoCProvider.TryResolve<IMvxAndroidCurrentTopActivity>(out var top))
                top.ActivityResumed += (s, activity) => ShowPendingRequest();
        }

        protected IEnumerable<System.Reflection.Assembly> AndroidViewAssemblies { get; }
        protected virtual Activity CurrentActivity => Mvx.IoCProvider.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) ? top.Activity : null;
        protected virtual FragmentManager CurrentFragmentManager => (CurrentActivity as FragmentActivity)?.SupportFragmentManager;
        protected IMvxViewsContainer ViewsContainer => Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
        protected IMvxNavigationSerializer NavigationSerializer => _navigationSerializer ??= new MvxNavigationSerializer();

        /// <summary>A request that waits for its host activity; it is shown once that activity resumes.</summary>
        protected MvxViewModelRequest PendingRequest { get; set; }

        public IDictionary<Type, MvxPresentationAttributeAction> AttributeTypesToActionsDictionary
        {
            get
            {
                if (_attributeTypesToActionsDictionary == null)
                {
                    _attributeTypesToActionsDictionary = new();
                    RegisterAttributeTypes();
                }
                return _attributeTypesToActionsDictionary;
            }
        }

        public virtual void RegisterAttributeTypes()
        {
            AttributeTypesToActionsDictionary.Register<MvxActivityPresentationAttribute>((view, attribute, request) => ShowActivity(view, attribute, request), CloseActivity);
            AttributeTypesToActionsDictionary.Register<MvxFragmentPresentationAttribute>(ShowFragment, CloseFragment);
            AttributeTypesToActionsDictionary.Register<MvxDialogFragmentPresentationAttribute>(ShowDialogFragment, CloseDialogFragment);
            AttributeTypesToActionsDictionary.Register<MvxViewPagerFragmentPresentationAttribute>(ShowViewPagerFragment, CloseViewPagerFragment);
            AttributeTypesToActionsDictionary.Register<MvxTabLayoutPresentationAttribute>(ShowTabLayout, CloseViewPagerFragment);
        }

        public override Task<bool> Show(MvxViewModelRequest request)
        {
            var attribute = GetPresentationAttribute(request);
            return Action(attribute).ShowAction(attribute.ViewType, attribute, request);
        }

        public override Task<bool> Close(IMvxViewModel viewModel)
        {
            var attribute = GetPresentationAttribute(new MvxViewModelInstanceRequest(viewModel));
            return Action(attribute).CloseAction(viewModel, attribute);
        }

        private MvxPresentationAttributeAction Action(MvxBasePresentationAttribute attribute) =>
            AttributeTypesToActionsDictionary.TryGetValue(attribute.GetType(), out var action) ? action : throw new KeyNotFoundException("No presentation action for " + attribute.GetType().Name);

        /// <summary>The view's own choice (IMvxOverridePresentationAttribute), else its attribute, else the default for its kind.</summary>
        public virtual MvxBasePresentationAttribute GetPresentationAttribute(MvxViewModelRequest request)
        {
            var viewType = ViewsContainer.GetViewType(request.ViewModelType);
            // This stub builds the view with RuntimeHelpers.GetUninitializedObject, so no
            // constructor runs and its fields hold default values when PresentationAttribute is
            // asked, unlike MvvmCross, which creates a real instance of the view first.
            var attribute = typeof(IMvxOverridePresentationAttribute).IsAssignableFrom(viewType)
                ? ((IMvxOverridePresentationAttribute)RuntimeHelpers.GetUninitializedObject(viewType)).PresentationAttribute(request)
                : null;
            // When a view carries several presentation attributes, this stub takes the first one
            // found, unlike MvvmCross, which prefers the fragment attribute whose host activity
            // view model is the current activity's.
            attribute ??= viewType.GetCustomAttributes(typeof(MvxBasePresentationAttribute), true).Cast<MvxBasePresentationAttribute>().FirstOrDefault()
                ?? (typeof(Activity).IsAssignableFrom(viewType) ? new MvxActivityPresentationAttribute()
                    : typeof(DialogFragment).IsAssignableFrom(viewType) ? new MvxDialogFragmentPresentationAttribute()
                    : new MvxFragmentPresentationAttribute());
            attribute.ViewType ??= viewType;
            attribute.ViewModelType ??= request.ViewModelType;
            return attribute;
        }

        protected Type GetCurrentActivityViewModelType() => (CurrentActivity as IMvxView)?.ViewModel?.GetType();

        #region Activities

        protected virtual Task<bool> ShowActivity(Type view, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            ShowIntent(CreateIntent(view, request), null);
            return Task.FromResult(true);
        }

        /// <summary>An intent for the view, carrying the view model (or its request) for the activity to pick up.</summary>
        protected Intent CreateIntent(Type view, MvxViewModelRequest request)
        {
            var intent = new Intent(Application.Context, view);
            if (request is MvxViewModelInstanceRequest { ViewModelInstance: { } viewModel })
                intent.PutExtra(MvxViewModelCache.Key, MvxViewModelCache.Cache(viewModel));
            intent.PutExtra(LaunchDataKey, NavigationSerializer.Serializer.SerializeObject(request));
            return intent;
        }

        protected virtual void ShowIntent(Intent intent, Bundle bundle)
        {
            var activity = CurrentActivity;
            if (activity.IsActivityAlive())
                activity.StartActivity(intent, bundle);
            else
                Application.Context.StartActivity(intent.AddFlags(ActivityFlags.NewTask));
        }

        protected virtual Task<bool> CloseActivity(IMvxViewModel viewModel, MvxActivityPresentationAttribute attribute)
        {
            if (CurrentActivity is not IMvxView view || view.ViewModel != viewModel)
                return Task.FromResult(false);
            CurrentActivity.Finish();
            return Task.FromResult(true);
        }

        protected virtual void ShowHostActivity(MvxFragmentPresentationAttribute attribute) =>
            ShowIntent(CreateIntent(ViewsContainer.GetViewType(attribute.ActivityHostViewModelType), new MvxViewModelRequest(attribute.ActivityHostViewModelType)), null);

        private void ShowPendingRequest()
        {
            var request = PendingRequest;
            PendingRequest = null;
            if (request != null)
                Show(request);
        }

        #endregion

        #region Fragments

        protected virtual Task<bool> ShowFragment(Type view, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            if (attribute.FragmentHostViewType == null && attribute.ActivityHostViewModelType == null)
                attribute.ActivityHostViewModelType = GetCurrentActivityViewModelType();

            if (attribute.ActivityHostViewModelType != null && attribute.ActivityHostViewModelType != GetCurrentActivityViewModelType())
            {
                PendingRequest = request;
                ShowHostActivity(attribute);
                return Task.FromResult(true);
            }

            var fragmentManager = attribute.FragmentHostViewType != null
                ? GetFragmentByViewType(attribute.FragmentHostViewType)?.ChildFragmentManager ?? throw new MvxException("Host fragment {0} is not shown", attribute.FragmentHostViewType.Name)
                : CurrentFragmentManager;

            var tag = attribute.Tag ?? view.FragmentJavaName();
            var fragment = (attribute.IsCacheableFragment ? fragmentManager.FindFragmentByTag(tag) as IMvxFragmentView : null) ?? CreateFragment(fragmentManager, attribute, view);
            var mvxFragment = fragment.ToFragment();
            if (request is MvxViewModelInstanceRequest instanceRequest)
                fragment.ViewModel = instanceRequest.ViewModelInstance;
            mvxFragment.Arguments ??= new Bundle();
            mvxFragment.Arguments.PutString(RequestKey, NavigationSerializer.Serializer.SerializeObject(request));

            var transaction = fragmentManager.BeginTransaction();
            OnBeforeFragmentChanging(transaction, mvxFragment, attribute, request);
            if (attribute.AddToBackStack)
                transaction.AddToBackStack(tag);
            OnFragmentChanging(transaction, mvxFragment, attribute, request);
            transaction.Replace(attribute.FragmentContentId, mvxFragment, tag);
            transaction.CommitAllowingStateLoss();
            OnFragmentChanged(transaction, mvxFragment, attribute, request);
            return Task.FromResult(true);
        }

        protected virtual Task<bool> CloseFragment(IMvxViewModel viewModel, MvxFragmentPresentationAttribute attribute)
        {
            var fragmentManager = attribute.FragmentHostViewType != null ? GetFragmentByViewType(attribute.FragmentHostViewType)?.ChildFragmentManager : CurrentFragmentManager;
            return Task.FromResult(fragmentManager != null && TryPerformCloseFragmentTransaction(fragmentManager, attribute));
        }

        /// <summary>Takes the attribute's fragment away: back off the back stack when it came with it, else removed.</summary>
        protected virtual bool TryPerformCloseFragmentTransaction(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute)
        {
            var fragment = fragmentManager.FindFragmentByTag(attribute.Tag ?? attribute.ViewType.FragmentJavaName());
            if (fragment == null)
                return false;
            if (attribute.AddToBackStack && fragmentManager.BackStackEntryCount > 0)
            {
                fragmentManager.PopBackStackImmediate();
                OnFragmentPopped(null, fragment, attribute);
                return true;
            }
            var transaction = fragmentManager.BeginTransaction();
            transaction.Remove(fragment);
            transaction.CommitNowAllowingStateLoss();
            OnFragmentPopped(transaction, fragment, attribute);
            return true;
        }

        protected virtual IMvxFragmentView CreateFragment(FragmentManager fragmentManager, MvxBasePresentationAttribute attribute, Type fragmentType) =>
            (IMvxFragmentView)Activator.CreateInstance(fragmentType);

        /// <summary>A shown fragment of the type, in the current activity or inside its fragments.</summary>
        protected virtual Fragment GetFragmentByViewType(Type type)
        {
            Fragment Find(FragmentManager manager) =>
                manager?.Fragments.FirstOrDefault(f => f.GetType() == type) ?? manager?.Fragments.Select(f => Find(f.ChildFragmentManager)).FirstOrDefault(f => f != null);
            return Find(CurrentFragmentManager);
        }

        protected virtual void OnBeforeFragmentChanging(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request) { }
        protected virtual void OnFragmentChanging(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request) { }
        protected virtual void OnFragmentChanged(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request) { }
        protected virtual void OnFragmentPopped(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute) { }

        #endregion

        #region Dialogs

        protected virtual Task<bool> ShowDialogFragment(Type view, MvxDialogFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var fragmentManager = CurrentFragmentManager;
            var dialog = (DialogFragment)CreateFragment(fragmentManager, attribute, view);
            if (request is MvxViewModelInstanceRequest instanceRequest)
                ((IMvxFragmentView)dialog).ViewModel = instanceRequest.ViewModelInstance;
            dialog.Cancelable = attribute.Cancelable;
            dialog.Show(fragmentManager, attribute.Tag ?? view.FragmentJavaName());
            return Task.FromResult(true);
        }

        protected virtual Task<bool> CloseDialogFragment(IMvxViewModel viewModel, MvxDialogFragmentPresentationAttribute attribute)
        {
            if (CurrentFragmentManager?.Fragments.OfType<DialogFragment>().FirstOrDefault(f => ((IMvxFragmentView)f).ViewModel == viewModel) is not { } dialog)
                return Task.FromResult(false);
            dialog.DismissAllowingStateLoss();
            return Task.FromResult(true);
        }

        #endregion

        #region View pagers

        /// <summary>Platform presenters put view-pager pages in place (the app's presenter does it here).</summary>
        protected virtual Task<bool> ShowViewPagerFragment(Type view, MvxViewPagerFragmentPresentationAttribute attribute, MvxViewModelRequest request) => Task.FromResult(false);

        /// <summary>
        /// Closing a view-pager page always gives false in this stub, unlike MvvmCross, which
        /// removes the page's entry from the pager's adapter.
        /// </summary>
        protected virtual Task<bool> CloseViewPagerFragment(IMvxViewModel viewModel, MvxViewPagerFragmentPresentationAttribute attribute) => Task.FromResult(false);

        protected virtual async Task<bool> ShowTabLayout(Type view, MvxTabLayoutPresentationAttribute attribute, MvxViewModelRequest request)
        {
            if (!await ShowViewPagerFragment(view, attribute, request))
                return false;
            var root = attribute.FragmentHostViewType != null ? GetFragmentByViewType(attribute.FragmentHostViewType)?.View : CurrentActivity?.Window.DecorView;
            var viewPager = root?.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(attribute.ViewPagerResourceId);
            if (viewPager != null)
                root.FindViewById<Google.Android.Material.Tabs.TabLayout>(attribute.TabLayoutResourceId)?.SetupWithViewPager(viewPager);
            return true;
        }

        protected MvxViewPagerFragmentInfo FindFragmentInfoFromAttribute(MvxFragmentPresentationAttribute attribute, MvxCachingFragmentStatePagerAdapter adapter) =>
            adapter.FragmentsInfo.FirstOrDefault(info => info.FragmentType == attribute.ViewType && info.Tag == (attribute.Tag ?? attribute.ViewType.FragmentJavaName()));

        #endregion
    }
}
