// Stand-in for MvvmCross's application, app start and view-model locator (MvvmCross.ViewModels).
using System.Reflection;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModelLocator
    {
        IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
        IMvxViewModel<TParameter> Load<TParameter>(Type viewModelType, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
        IMvxViewModel Reload(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
        IMvxViewModel<TParameter> Reload<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs);
    }

    public interface IMvxViewModelLocatorCollection
    {
        IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request);
    }

    public interface IMvxApplication : IMvxViewModelLocatorCollection
    {
        void Initialize();
    }

    /// <summary>Creates view models through the IoC and runs Prepare and Initialize on them.</summary>
    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        public virtual IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs) =>
            Reload((IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType), parameterValues, savedState, navigationArgs);

        public virtual IMvxViewModel<TParameter> Load<TParameter>(Type viewModelType, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs) =>
            Reload((IMvxViewModel<TParameter>)Mvx.IoCProvider.IoCConstruct(viewModelType), param, parameterValues, savedState, navigationArgs);

        /// <summary>
        /// Only Prepare and Initialize run here, and the parameter bundle, saved state and
        /// navigation arguments are ignored. MvvmCross's default locator also calls the init
        /// methods with the parameter values, reloads saved state and calls Start before Prepare.
        /// </summary>
        public virtual IMvxViewModel Reload(IMvxViewModel viewModel, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
        {
            viewModel.Prepare();
            viewModel.InitializeTask = viewModel.Initialize();
            return viewModel;
        }

        public virtual IMvxViewModel<TParameter> Reload<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle parameterValues, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs)
        {
            viewModel.Prepare();
            viewModel.Prepare(param);
            viewModel.InitializeTask = viewModel.Initialize();
            return viewModel;
        }
    }

    public interface IMvxAppStart
    {
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
    }

    /// <summary>Navigates to the first view model once.</summary>
    public class MvxAppStart<TViewModel>(IMvxNavigationService navigationService) : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public bool IsStarted { get; private set; }

        public async Task StartAsync(object hint = null)
        {
            if (IsStarted)
                return;
            IsStarted = true;
            await navigationService.Navigate<TViewModel>().ConfigureAwait(false);
        }
    }

    public abstract class MvxApplication : IMvxApplication
    {
        private IMvxViewModelLocator _defaultLocator;

        public virtual void Initialize() { }

        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator() => new MvxDefaultViewModelLocator();

        public IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request) => _defaultLocator ??= CreateDefaultViewModelLocator();

        protected IEnumerable<Type> CreatableTypes() => GetType().GetTypeInfo().Assembly.CreatableTypes();

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel =>
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(() => new MvxAppStart<TViewModel>(Mvx.IoCProvider.Resolve<IMvxNavigationService>()));
    }
}
