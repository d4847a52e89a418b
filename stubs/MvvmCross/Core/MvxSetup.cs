// Stand-in for MvvmCross's setup (MvvmCross.Core): builds the IoC, the application, navigation and the view lookup in MvvmCross's order.
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    public enum MvxLifetimeEvent { Created, Destroy }

    public class MvxLifetimeEventArgs(MvxLifetimeEvent lifetimeEvent) : EventArgs
    {
        public MvxLifetimeEvent LifetimeEvent { get; } = lifetimeEvent;
    }

    public interface IMvxLifetime
    {
        event EventHandler<MvxLifetimeEventArgs> LifetimeChanged;
    }

    public abstract class MvxSetup
    {
        public bool IsInitialized { get; private set; }

        /// <summary>Creates the IoC container.</summary>
        public virtual void InitializePrimary() => MvxIoCProvider.Initialize();

        /// <summary>Creates the application and the services around it, then registers the views.</summary>
        public virtual void InitializeSecondary()
        {
            var ioc = Mvx.IoCProvider;
            var logFactory = CreateLogFactory();
            if (logFactory != null)
                ioc.RegisterSingleton(logFactory);
            var logProvider = CreateLogProvider();
            if (logProvider != null)
                ioc.RegisterSingleton(logProvider);

            var app = CreateApp();
            ioc.RegisterSingleton(app);
            ioc.RegisterSingleton<IMvxViewModelLocatorCollection>(app);
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            app.Initialize();

            var container = CreateViewsContainer();
            ioc.RegisterSingleton(container);
            // The lookup is empty unless a subclass overrides it, so by default no view is added
            // here. MvvmCross pairs views with view models by scanning the view assemblies.
            foreach (var (viewModelType, viewType) in GetViewModelViewLookup())
                container.Add(viewModelType, viewType);

            ioc.RegisterSingleton(CreateViewPresenter());
            InitializeLastChance();
            IsInitialized = true;
        }

        public void Initialize()
        {
            InitializePrimary();
            InitializeSecondary();
        }

        protected abstract IMvxApplication CreateApp();

        protected abstract IMvxViewPresenter CreateViewPresenter();

        protected virtual IMvxViewsContainer CreateViewsContainer() => new MvxViewsContainer();

        protected virtual ILoggerFactory CreateLogFactory() => null;

        protected virtual ILoggerProvider CreateLogProvider() => null;

        /// <summary>Pairs of view-model type and view type that the platform finds in its view assemblies.</summary>
        protected virtual IEnumerable<(Type, Type)> GetViewModelViewLookup() => [];

        protected virtual void InitializeLastChance() { }
    }
}
