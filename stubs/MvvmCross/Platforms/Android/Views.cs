// Stand-in for MvvmCross.Platforms.Android (setup, application, activity, fragment and dialog-fragment views, views container,
// view pager adapter, Android binding context): written from this project's callers. Views load their view model from the request the presenter put in
// their intent or arguments (or from their own view-model type when the system started them), bind it and tell it their lifecycle.
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android
{
    public static class MvxActivityExtensions
    {
        public static bool IsActivityAlive(this Activity activity) => activity is { IsFinishing: false, IsDestroyed: false };
    }

    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
        event EventHandler<Activity> ActivityResumed;
    }

    /// <summary>Follows the activities' lifecycle: the top activity is the one last created or resumed.</summary>
    public class MvxAndroidLifetimeMonitor : Application.IActivityLifecycleCallbacks, IMvxAndroidCurrentTopActivity
    {
        public Activity Activity { get; private set; }
        public event EventHandler<Activity> ActivityResumed;

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Activity = activity;
        public void OnActivityResumed(Activity activity)
        {
            Activity = activity;
            ActivityResumed?.Invoke(this, activity);
        }
        public void OnActivityDestroyed(Activity activity)
        {
            if (Activity == activity)
                Activity = null;
        }
        public void OnActivityPaused(Activity activity) { }
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }
        public void OnActivityStarted(Activity activity) { }
        public void OnActivityStopped(Activity activity) { }
    }

    /// <summary>Keeps view models handed from the presenter to the views it starts, and across a view's re-creation.</summary>
    public static class MvxViewModelCache
    {
        public const string Key = "MvxSubViewModelKey";
        private static readonly Dictionary<int, IMvxViewModel> ViewModels = new();
        private static int _next;

        public static int Cache(IMvxViewModel viewModel)
        {
            lock (ViewModels)
            {
                ViewModels[++_next] = viewModel;
                return _next;
            }
        }

        public static IMvxViewModel Take(int key)
        {
            lock (ViewModels)
                return ViewModels.Remove(key, out var viewModel) ? viewModel : null;
        }

        /// <summary>The view model a view shows: the one handed over, else one loaded from the request's or the view's type.</summary>
        internal static IMvxViewModel Load(int key, string serializedRequest, Type viewModelType)
        {
            if (Take(key) is { } viewModel)
                return viewModel;
            var request = new MvxViewModelRequest(MvxNavigationSerializer.DeserializeType(serializedRequest) ?? viewModelType);
            if (request.ViewModelType == null || request.ViewModelType.IsInterface || request.ViewModelType.IsAbstract)
                return null;
            return Mvx.IoCProvider.Resolve<IMvxViewModelLocatorCollection>().FindViewModelLocator(request).Load(request.ViewModelType, null, null, null);
        }
    }

    public interface IMvxTextSerializer
    {
        string SerializeObject(object toSerialise);
    }

    public interface IMvxNavigationSerializer
    {
        IMvxTextSerializer Serializer { get; }
    }

    /// <summary>Writes a view-model request as text: its view-model type and presentation values.</summary>
    public class MvxNavigationSerializer : IMvxNavigationSerializer, IMvxTextSerializer
    {
        public IMvxTextSerializer Serializer => this;

        public string SerializeObject(object toSerialise) => toSerialise is MvxViewModelRequest request
            ? System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object> { ["ViewModelType"] = request.ViewModelType?.AssemblyQualifiedName, ["PresentationValues"] = request.PresentationValues })
            : System.Text.Json.JsonSerializer.Serialize(toSerialise);

        internal static Type DeserializeType(string text) =>
            string.IsNullOrEmpty(text) ? null : Type.GetType(System.Text.Json.JsonDocument.Parse(text).RootElement.GetProperty("ViewModelType").GetString() ?? "");
    }
}

namespace MvvmCross.Platforms.Android.Core
{
    using global::Android.Views;
    using MvvmCross.Platforms.Android;

    public abstract class MvxAndroidSetup : MvxSetup
    {
        protected Context ApplicationContext { get; private set; }

        public virtual void PlatformInitialize(Application application) => ApplicationContext = application;

        protected virtual IEnumerable<Assembly> GetViewAssemblies() => [GetType().Assembly];

        public IEnumerable<Assembly> AndroidViewAssemblies => GetViewAssemblies();

        public override void InitializePrimary()
        {
            base.InitializePrimary();
            var monitor = new MvxAndroidLifetimeMonitor();
            (ApplicationContext as Application)?.RegisterActivityLifecycleCallbacks(monitor);
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(monitor);
            var registry = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(registry);
            Mvx.IoCProvider.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
        }

        /// <summary>Registers the custom target bindings; a view's Click runs the bound command.</summary>
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) =>
            registry.RegisterCustomBindingFactory<View>("Click", view => new MvxEventCommandTargetBinding(view, typeof(View).GetEvent(nameof(View.Click))));

        protected sealed override IMvxViewsContainer CreateViewsContainer()
        {
            var container = CreateViewsContainer(ApplicationContext);
            Mvx.IoCProvider.RegisterSingleton(container);
            return container;
        }

        protected virtual IMvxAndroidViewsContainer CreateViewsContainer(Context applicationContext) => new MvxAndroidViewsContainer(applicationContext);

        protected override IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);

        /// <summary>Every concrete activity, fragment and dialog fragment in the view assemblies shows its view-model type.</summary>
        protected override IEnumerable<(Type, Type)> GetViewModelViewLookup() =>
            from assembly in AndroidViewAssemblies
            from type in assembly.GetTypes()
            where typeof(IMvxView).IsAssignableFrom(type) && type is { IsAbstract: false, ContainsGenericParameters: false }
            let viewModelType = type.FindAssociatedViewModelType()
            where viewModelType is { IsInterface: false, IsAbstract: false }
            select (viewModelType, type);
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp() => new TApplication();
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>What makes views for an Android binding context (an activity).</summary>
    public interface IMvxLayoutInflaterHolder { }

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; }
    }

    public class MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null) : MvxBindingContext(source), IMvxAndroidBindingContext
    {
        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; } = layoutInflaterHolder;
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    using MvvmCross.Platforms.Android;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using MvvmCross.Platforms.Android.Core;

    public interface IMvxAndroidViewsContainer : IMvxViewsContainer { }

    public class MvxAndroidViewsContainer(Context applicationContext) : MvxViewsContainer, IMvxAndroidViewsContainer
    {
        public Context ApplicationContext { get; } = applicationContext;
    }

    public static class MvxFragmentTypeExtensions
    {
        /// <summary>The view-model type a view names in its generic base (MvxActivity&lt;T&gt;, MvxFragment&lt;T&gt;, MvxDialogFragment&lt;T&gt;).</summary>
        public static Type FindAssociatedViewModelType(this Type viewType)
        {
            for (var type = viewType; type != null; type = type.BaseType)
                if (type.IsGenericType && type.GetGenericTypeDefinition() is var definition
                    && (definition == typeof(MvxActivity<>) || definition == typeof(Fragments.MvxFragment<>) || definition == typeof(Fragments.MvxDialogFragment<>)))
                    return type.GetGenericArguments()[0];
            return null;
        }

        /// <summary>The Java class name Android gives the fragment type.</summary>
        public static string FragmentJavaName(this Type fragmentType) => fragmentType.Namespace?.ToLowerInvariant() + "." + fragmentType.Name;
    }

    public abstract class MvxAndroidApplication : Application
    {
        protected MvxAndroidApplication() { }
        protected MvxAndroidApplication(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>Runs the MvvmCross setup when Android creates the application.</summary>
    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : MvxAndroidApplication
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new() where TApplication : class, IMvxApplication, new()
    {
        protected MvxAndroidApplication() { }
        protected MvxAndroidApplication(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public TMvxAndroidSetup Setup { get; private set; }

        public override void OnCreate()
        {
            base.OnCreate();
            Setup = new TMvxAndroidSetup();
            Setup.PlatformInitialize(this);
            Setup.Initialize();
        }
    }

    /// <summary>An activity that shows a view model: it loads it on creation, binds it and tells it of its lifecycle.</summary>
    public class MvxActivity : AndroidX.AppCompat.App.AppCompatActivity, IMvxView, IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
        private const string SavedViewModelKey = "__mvxSavedViewModel";
        private IMvxViewModel _viewModel;

        public MvxActivity() => BindingContext = new MvxAndroidBindingContext(this, this);

        public IMvxBindingContext BindingContext { get; set; }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                BindingContext.DataContext = value;
            }
        }

        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }

        protected virtual Type ViewModelType => GetType().FindAssociatedViewModelType();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ViewModel ??= MvxViewModelCache.Load(bundle?.GetInt(SavedViewModelKey) ?? Intent?.GetIntExtra(MvxViewModelCache.Key, 0) ?? 0,
                Intent?.GetStringExtra(MvxAndroidViewPresenter.LaunchDataKey), ViewModelType);
            ViewModel?.ViewCreated();
        }

        protected override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
        protected override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
        protected override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
        protected override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy(IsFinishing);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            if (ViewModel != null)
                outState.PutInt(SavedViewModelKey, MvxViewModelCache.Cache(ViewModel));
            base.OnSaveInstanceState(outState);
        }
    }

    public class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    using MvvmCross.Platforms.Android;
    using MvvmCross.Platforms.Android.Presenters;
    using MvvmCross.Platforms.Android.Views;

    public interface IMvxFragmentView : IMvxView, IMvxBindingContextOwner { }

    public static class MvxFragmentExtensions
    {
        public static void EnsureBindingContextIsSet(this IMvxFragmentView fragment)
        {
            fragment.BindingContext ??= new Binding.BindingContext.MvxAndroidBindingContext(null, null);
            if (fragment.BindingContext.DataContext != fragment.ViewModel)
                fragment.BindingContext.DataContext = fragment.ViewModel;
        }

        public static Fragment ToFragment(this IMvxFragmentView fragmentView) => fragmentView as Fragment;

        /// <summary>The fragment's view model: the one the presenter set, else one loaded from the request in its arguments.</summary>
        internal static void LoadViewModel(this IMvxFragmentView view, Fragment fragment) =>
            view.ViewModel ??= MvxViewModelCache.Load(0, fragment.Arguments?.GetString(MvxAndroidViewPresenter.RequestKey), view.GetType().FindAssociatedViewModelType());
    }

    public class MvxFragment : Fragment, IMvxFragmentView
    {
        private IMvxViewModel _viewModel;

        public IMvxBindingContext BindingContext { get; set; } = new Binding.BindingContext.MvxAndroidBindingContext(null, null);
        public IMvxViewModel ViewModel { get => _viewModel; set { _viewModel = value; BindingContext.DataContext = value; } }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.LoadViewModel(this);
            ViewModel?.ViewCreated();
        }

        public override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
        public override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
        public override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
        public override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }
        public override void OnDestroy() { base.OnDestroy(); ViewModel?.ViewDestroy(); }
    }

    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }

    public class MvxDialogFragment : DialogFragment, IMvxFragmentView
    {
        private IMvxViewModel _viewModel;

        public MvxDialogFragment() { }
        /// <summary>
        /// Ignores both arguments and runs DialogFragment's parameterless constructor, so the
        /// generic subclass that forwards them gains nothing from doing so. MvvmCross instead
        /// passes the handle and ownership on to the base constructor, which wraps the existing
        /// Java object.
        /// </summary>
        public MvxDialogFragment(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) { }

        public IMvxBindingContext BindingContext { get; set; } = new Binding.BindingContext.MvxAndroidBindingContext(null, null);
        public IMvxViewModel ViewModel { get => _viewModel; set { _viewModel = value; BindingContext.DataContext = value; } }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.LoadViewModel(this);
            ViewModel?.ViewCreated();
        }

        public override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
        public override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
        public override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
        public override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }
        public override void OnDestroy() { base.OnDestroy(); ViewModel?.ViewDestroy(); }
    }

    public class MvxDialogFragment<TViewModel> : MvxDialogFragment where TViewModel : class, IMvxViewModel
    {
        public MvxDialogFragment() { }
        public MvxDialogFragment(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }
    }
}

namespace MvvmCross.Platforms.Android.Views.ViewPager
{
    using global::Android.Views;
    using MvvmCross.Platforms.Android.Views.Fragments;

    public class MvxViewPagerFragmentInfo(string title, string tag, Type fragmentType, MvxViewModelRequest request)
    {
        public string Title { get; } = title;
        public string Tag { get; } = tag;
        public Type FragmentType { get; } = fragmentType;
        public MvxViewModelRequest Request { get; } = request;
    }

    /// <summary>Pages of fragments: the page shown is made (or found again by its tag) and put in the pager.</summary>
    public class MvxCachingFragmentStatePagerAdapter(FragmentManager fragmentManager, List<MvxViewPagerFragmentInfo> fragmentsInfo) : AndroidX.ViewPager.Widget.PagerAdapter
    {
        public List<MvxViewPagerFragmentInfo> FragmentsInfo { get; } = fragmentsInfo;
        public override int Count => FragmentsInfo.Count;
        public override string GetPageTitle(int position) => FragmentsInfo[position].Title;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var info = FragmentsInfo[position];
            var fragment = fragmentManager.FindFragmentByTag(info.Tag);
            var transaction = fragmentManager.BeginTransaction();
            foreach (var other in fragmentManager.Fragments.Where(f => f.ContainerId == container.Id && f != fragment))
                transaction.Hide(other);
            if (fragment == null)
            {
                fragment = (Fragment)Activator.CreateInstance(info.FragmentType);
                if (info.Request is MvxViewModelInstanceRequest { ViewModelInstance: { } viewModel })
                    ((IMvxFragmentView)fragment).ViewModel = viewModel;
                transaction.Add(container.Id, fragment, info.Tag);
            }
            else
                transaction.Show(fragment);
            transaction.CommitAllowingStateLoss();
            return fragment;
        }
    }
}
