/*
 * Bootstraps an MvvmCross app. The BaseApplication constructor registers itself and the core
 * services in the container. Initialize registers more services, starts loading local translations
 * without waiting for them, and starts a background task that loads the ZaldeniaCore module and
 * then the app and platform modules. It also sets the splash view model as the start screen. The
 * splash view model waits for that task before it loads data and navigates, and the view model
 * locator returns null instead of throwing when a view model fails to load.
 */
using System.Reflection;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Common;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.DL.Contracts;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Locations;
using Zaldenia.Core.Services.Locations.Contracts;
using Zaldenia.Core.Services.Platform;
using Zaldenia.Core.ViewModels;
using Zaldenia.Core.ViewModels.Contracts;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;

namespace Zaldenia.Core
{
    [Module(false)]
    public partial class ZaldeniaCore : IModule
    {
        /// <summary>
        /// Stays null until TryLoad runs, and also when the application type has no
        /// CoreConfigurationAttribute.
        /// </summary>
        public static CoreConfigurationAttribute? Configuration { get; private set; }

        public static bool HasConfiguration => Configuration != null;

        public static ICache Cache => Modules.DataCache;

        internal static void Log(string input)
        {
            // Writes only in debug mode, and nothing is written when Modules.Debug is null.
            if (Modules.IsDebug)
                Modules.Debug?.WriteLine(BL.DebugEntity.New(input));
        }
    }

    public partial class ZaldeniaCore : IModule
    {
        Task<bool> IModule.TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver)
        {
            // Works only because the BaseApplication constructor registered itself as
            // IZaldeniaApplication first. The attribute is read from the concrete subclass type.
            Configuration = Mvx.IoCProvider.Resolve<IZaldeniaApplication>().GetType().GetCustomAttribute<CoreConfigurationAttribute>();
            ConnectionController.Instance.Init();
            return Task.FromResult(true);
        }

        Task<bool> IModule.TryUnload()
        {
            return Task.FromResult(true);
        }
    }
}

namespace Zaldenia.Core
{
    /// <summary>
    /// TSplashViewModelType is both the app start screen and the navigation target of
    /// NavigateToSplash. TTranslate selects the TranslationController instance.
    /// </summary>
    public abstract class BaseApplication<TSplashViewModelType, TTranslate> : MvxApplication, IZaldeniaApplication where TSplashViewModelType : MvxViewModel, new() where TTranslate : class, ITranslation, IEntity, new()
    {
        /// <summary>
        /// Becomes true once any SplashViewModel has been constructed, because its constructor sets
        /// this flag.
        /// </summary>
        public virtual bool HasData => StartUpService.HasLoadedSplash;
        /// <summary>
        /// Null until Initialize assigns it, which is why SplashViewModel polls for it.
        /// </summary>
        public Task ModulesTask { get; protected set; }

        public virtual string TranslationFileName => "Translates.Json";
        public virtual string DefaultLanguageCode => "en-EN";

        public BaseApplication() : base()
        {
            // Registered first so that later resolutions of IZaldeniaApplication, including
            // ZaldeniaCore.TryLoad, find this instance.
            Register<IZaldeniaApplication>(this);

            // The ??= keeps a resolver or log service that was assigned before construction and
            // creates a default only when it is null.
            Modules.DependencyResolver ??= new DependencyService();
            Register(Modules.DependencyResolver);

            Modules.LogService ??= new LogService();
            Register(Modules.LogService);

            // These three are constructed immediately through IoCConstruct, so their constructor
            // dependencies must already be registered by this point.
            Register<IInteractionsService, InteractionService>();
            Register<ITranslationService, TranslationService>();
            Register<IDialogService, DialogService>();

            // Lazy registrations run their factory on the first resolve and return the same
            // instance afterwards.
            RegisterLazy<IPreferences>(() => Preferences.Default);
            RegisterLazy<IDeviceInfo>(() => DeviceInfo.Current);
            RegisterLazy<IAppInfo>(() => AppInfo.Current);
            RegisterLazy<IConnectivity>(() => Connectivity.Current);
            RegisterLazy<IGpsService, GpsService>();
            RegisterLazy<GeoLocationService>();
            RegisterLazy<LocationService>();
            RegisterLazy<INativeGeoLocationService, Services.NativeGeoLocation.NativeGeoLocationService>();
            // Reads TranslationController<TTranslate>.Instance during construction and discards
            // the result.
            GetTranslationController();
        }

        protected abstract Type[] GetModuleTypes();
        protected abstract Assembly GetCoreAssembly();
        public abstract bool ShouldLoadLocalTranslations { get; }

        protected override IMvxViewModelLocator CreateDefaultViewModelLocator()
            => new ZaldeniaViewModelLocator();

        public virtual Task NavigateToSplash()
            => Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>().Navigate(new TSplashViewModelType());

        public virtual void AutoRegisterServices()
           => CreatableTypes().EndingWith("Service").AsInterfaces().RegisterAsLazySingleton();

        public override void Initialize()
        {
            AutoRegisterServices();
            // LoadTranslations is async void, so Initialize continues before the translations
            // finish loading.
            LoadTranslations();
            Register<IZaldeniaNavigationService, ZaldeniaNavigationService>();
            RegisterLazy<IPlatformService, PlatformService>();
            RegisterSingletons();

            // Assigned before StartApp so the splash screen has a task to wait on. The work itself
            // runs on the thread pool.
            ModulesTask = GetModulesTask();

            StartApp();
        }

        protected virtual Task GetModulesTask() => Task.Run(async () =>
        {
            // The continuation reports a fault and turns it into false. On false the app modules
            // are skipped, and the core exception is not rethrown.
            if (await Modules.Load(GetCoreAssembly(), typeof(ZaldeniaCore)).ContinueWith(t =>
             {
                 CoreModuleContinuation(t);
                 return !t.IsFaulted;
             }).ConfigureAwait(false))
                await Modules.Load(GetCoreAssembly(), GetModuleTypes().Concat(GetPlatformModuleTypes()).ToArray()).ContinueWith(ModulesTaskContinuation).ConfigureAwait(false);
        });

        protected virtual Type[] GetPlatformModuleTypes()
        {
            // Empty by default. Overrides supply platform modules, which are loaded after
            // GetModuleTypes.
            return Array.Empty<Type>();
        }

        protected virtual void CoreModuleContinuation(Task task)
        {
            // Runs on every completion of the core load, but reports only faults, and only when
            // AppCenter is set.
            if (task.IsFaulted)
                Modules.AppCenter?.TrackError(task.Exception);
        }

        protected virtual void ModulesTaskContinuation(Task task)
        {
            if (task.IsFaulted)
                Modules.AppCenter?.TrackError(task.Exception);
        }

        protected T GetService<T>() where T : class
        {
            return Mvx.IoCProvider.Resolve<T>();
        }

        protected T Construct<T>() where T : class
        {
            return Mvx.IoCProvider.IoCConstruct<T>();
        }

        protected void Register<T>(T param) where T : class
        {
            // Registers under the compile-time type T, not under the runtime type of param.
            Mvx.IoCProvider.RegisterSingleton(param);
        }

        protected void Register<TInterface, T>(T param) where TInterface : class where T : class, TInterface
        {
            // The instance is resolvable only as TInterface.
            Mvx.IoCProvider.RegisterSingleton<TInterface>(param);
        }

        protected void Register<T>() where T : class
        {
            // Constructs now, filling constructor parameters from the container.
            Mvx.IoCProvider.RegisterSingleton(Construct<T>());
        }

        protected void Register<TInterface, T>() where TInterface : class where T : class, TInterface
        {
            Mvx.IoCProvider.RegisterSingleton<TInterface>(Construct<T>());
        }

        protected void RegisterLazy<T>() where T : class
        {
            // Passes the method group as a factory, so construction waits until the first resolve.
            Mvx.IoCProvider.RegisterSingleton(Construct<T>);
        }

        protected void RegisterLazy<TInterface, T>() where TInterface : class where T : class, TInterface
        {
            Mvx.IoCProvider.RegisterSingleton<TInterface>(Construct<T>);
        }

        protected void RegisterLazy<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            Mvx.IoCProvider.RegisterSingleton(theConstructor);
        }

        protected virtual void RegisterSingletons()
        {
        }

        [Obsolete]
        protected virtual void RegisterPlatformSingletons()
        {
        }

        protected virtual void StartApp()
        {
            // Called last in Initialize, after every registration is done.
            RegisterAppStart<TSplashViewModelType>();
        }

        protected virtual async void LoadTranslations()
        {
            var svc = GetService<ITranslationService>();
            // Loads the local translation file only if the service is not initialized yet and the
            // subclass opts in.
            if (!svc.IsInitialized && ShouldLoadLocalTranslations)
            {
                await svc.LoadLocalTranslationsOnly(TranslationFileName).ConfigureAwait(false);
            }
        }

        public Type GetSplashVmType()
        {
            return typeof(TSplashViewModelType);
        }

        public virtual Task ClearCacheData()
        {
            return Task.CompletedTask;
        }

        private ITranslationController GetTranslationController()
        {
            return TranslationController<TTranslate>.Instance;
        }

        public ITranslationController TranslationController => TranslationController<TTranslate>.Instance;

    }
}

namespace Zaldenia.Core.ViewModels
{
    public abstract class SplashViewModel : ViewModel, ISplashViewModel
    {
        /// <summary>
        /// The default implementation polls every 50 ms because the splash screen can load before
        /// Initialize assigns ModulesTask.
        /// </summary>
        protected virtual async Task LoadModules()
        {
            while (GetService<IZaldeniaApplication>().ModulesTask == null) await Task.Delay(50);
            await GetService<IZaldeniaApplication>().ModulesTask;
        }

        public SplashViewModel()
        {
            // Sets the flag that BaseApplication.HasData reads.
            StartUpService.HasLoadedSplash = true;
        }

        /// <summary>
        /// The steps run in this order: clear the stack, wait for modules, load data, run
        /// PreNavigate, navigate. Any exception skips the remaining steps and goes to OnLoadFailed.
        /// Because of ConfigureAwait(false), DoNavigate may run on a thread-pool thread.
        /// </summary>
        protected override async Task Load()
        {
            try
            {
                NavigationService.ClearStack();

                await LoadModules().ConfigureAwait(false);
                await DoLoadData().ConfigureAwait(false);
                await PreNavigate().ConfigureAwait(false);
                DoNavigate();
            }
            catch (Exception e)
            {
                OnLoadFailed(e);
            }
        }

        protected virtual void OnLoadFailed(Exception e)
        {
            // By default the failure is only written to debug output, and no navigation happens.
            Debug.WriteLine(e);
        }

        protected virtual Task DoLoadData()
        {
            return Task.CompletedTask;
        }

        protected virtual Task PreNavigate()
        {
            return Task.CompletedTask;
        }

        protected abstract void DoNavigate();

        protected IZaldeniaNavigationService NavigationService => Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
    }
}

namespace Zaldenia.Core.ViewModels
{
    [Dialog]
    public class DialogViewModel : ViewModel
    {
        public string Body { get; }
        public ZaldeniaCommand[] Commands { get; }
        public ButtonOrientation ButtonOrientation { get; }

        /// <summary>
        /// Uses horizontal buttons. With no commands given, Commands is an empty array.
        /// </summary>
        public DialogViewModel(string title, string body, params ZaldeniaCommand[] commands) : this(title, body, ButtonOrientation.Horizontal, commands)
        {
        }

        public DialogViewModel(string title, string body, ButtonOrientation buttonOrientation, params ZaldeniaCommand[] commands)
        {
            Title = title;
            Body = body;
            ButtonOrientation = buttonOrientation;
            // Stores the array as passed, in the order the buttons were given.
            Commands = commands;
        }
    }
}

namespace Zaldenia.Core.ViewModels
{
    public class ZaldeniaViewModelLocator : MvvmCross.ViewModels.MvxDefaultViewModelLocator
    {
        public override IMvxViewModel Load(Type viewModelType, MvvmCross.ViewModels.IMvxBundle parameterValues, MvvmCross.ViewModels.IMvxBundle savedState,
                MvvmCross.Navigation.EventArguments.IMvxNavigateEventArgs navigationArgs)
        {
            try
            {
                // Any exception during creation or initialization becomes a null result instead of
                // a thrown error.
                return base.Load(viewModelType, parameterValues, savedState, navigationArgs);
            }
            catch (Exception )
            {
                return null;
            }
        }

        public override IMvxViewModel<TParameter> Load<TParameter>(Type viewModelType, TParameter param, MvvmCross.ViewModels.IMvxBundle parameterValues, MvvmCross.ViewModels.IMvxBundle savedState,
                        MvvmCross.Navigation.EventArguments.IMvxNavigateEventArgs navigationArgs)
        {
            try
            {
                // Handles failures the same way for view models that take a typed parameter.
                return base.Load(viewModelType, param, parameterValues, savedState, navigationArgs);
            } 
            catch(Exception)
            {
                return null;
            }
        }
    }

}
