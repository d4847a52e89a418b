// Stand-in for MvvmCross navigation (MvvmCross.Navigation): loads view models and hands them to the view presenter.
using System.Reflection;
using MvvmCross.Navigation.EventArguments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation.EventArguments
{
    public enum NavigationMode { Show, Close }

    public interface IMvxNavigateEventArgs
    {
        IMvxViewModel ViewModel { get; }
        NavigationMode Mode { get; }
        bool Cancel { get; set; }
    }

    public class MvxNavigateEventArgs(IMvxViewModel viewModel, NavigationMode mode) : EventArgs, IMvxNavigateEventArgs
    {
        public IMvxViewModel ViewModel { get; set; } = viewModel;
        public NavigationMode Mode { get; } = mode;
        public bool Cancel { get; set; }
    }

    public class ChangePresentationEventArgs(MvxPresentationHint hint) : EventArgs
    {
        public MvxPresentationHint Hint { get; } = hint;
        public bool? Result { get; set; }
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        event EventHandler<IMvxNavigateEventArgs> WillNavigate;
        event EventHandler<IMvxNavigateEventArgs> DidNavigate;
        event EventHandler<IMvxNavigateEventArgs> WillClose;
        event EventHandler<IMvxNavigateEventArgs> DidClose;
        event EventHandler<ChangePresentationEventArgs> WillChangePresentation;
        event EventHandler<ChangePresentationEventArgs> DidChangePresentation;

        void LoadRoutes(IEnumerable<Assembly> assemblies);

        Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate(string path, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TParameter>(string path, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate(Type viewModelType, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);
        Task<bool> Navigate<TViewModel>(IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel;

        Task<bool> CanNavigate(string path);
        Task<bool> CanNavigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> CanNavigate(Type viewModelType);

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
        Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        public event EventHandler<IMvxNavigateEventArgs> WillNavigate;
        public event EventHandler<IMvxNavigateEventArgs> DidNavigate;
        public event EventHandler<IMvxNavigateEventArgs> WillClose;
        public event EventHandler<IMvxNavigateEventArgs> DidClose;
        public event EventHandler<ChangePresentationEventArgs> WillChangePresentation;
        public event EventHandler<ChangePresentationEventArgs> DidChangePresentation;

        protected IMvxViewPresenter Presenter => Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

        protected IMvxViewModelLocator Locator(MvxViewModelRequest request) =>
            Mvx.IoCProvider.Resolve<IMvxViewModelLocatorCollection>().FindViewModelLocator(request);

        /// <summary>No route attributes exist in this stand-in, so path navigation finds no view model.</summary>
        public void LoadRoutes(IEnumerable<Assembly> assemblies) { }

        public Task<bool> CanNavigate(string path) => Task.FromResult(false);
        public Task<bool> CanNavigate<TViewModel>() where TViewModel : IMvxViewModel => CanNavigate(typeof(TViewModel));
        public Task<bool> CanNavigate(Type viewModelType) => Task.FromResult(typeof(IMvxViewModel).IsAssignableFrom(viewModelType));

        public Task<bool> Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelInstanceRequest(viewModel);
            Locator(request).Reload(viewModel, null, null, null);
            return Show(request, presentationBundle);
        }

        public Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelInstanceRequest(viewModel);
            Locator(request).Reload(viewModel, param, null, null, null);
            return Show(request, presentationBundle);
        }

        public Task<bool> Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelInstanceRequest(viewModelType);
            request.ViewModelInstance = Locator(request).Load(viewModelType, null, null, null);
            return Show(request, presentationBundle);
        }

        public Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelInstanceRequest(viewModelType);
            request.ViewModelInstance = Locator(request).Load(viewModelType, param, null, null, null);
            return Show(request, presentationBundle);
        }

        public Task<bool> Navigate(string path, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) => Task.FromResult(false);
        public Task<bool> Navigate<TParameter>(string path, TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) => Task.FromResult(false);

        public Task<bool> Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel =>
            Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter> =>
            Navigate(typeof(TViewModel), param, presentationBundle, cancellationToken);

        public Task<bool> Navigate<TParameter>(IMvxViewModel<TParameter> viewModel, TParameter param, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) =>
            Navigate(viewModel, param, presentationBundle, cancellationToken);

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel<TParameter> =>
            Navigate(typeof(TViewModel), param, presentationBundle, cancellationToken);

        public Task<bool> Navigate<TParameter>(Type viewModelType, TParameter param, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) =>
            Navigate(viewModelType, param, presentationBundle, cancellationToken);

        public Task<bool> Navigate(Type viewModelType, IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) =>
            Navigate(viewModelType, presentationBundle, cancellationToken);

        public Task<bool> Navigate<TViewModel>(IMvxViewModel source, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default) where TViewModel : IMvxViewModel =>
            Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        protected virtual async Task<bool> Show(MvxViewModelInstanceRequest request, IMvxBundle presentationBundle)
        {
            if (request.ViewModelInstance == null)
                return false;
            var args = new MvxNavigateEventArgs(request.ViewModelInstance, NavigationMode.Show);
            WillNavigate?.Invoke(this, args);
            if (args.Cancel)
                return false;
            request.PresentationValues = presentationBundle?.Data;
            // This stub calls the presenter directly on the calling thread, unlike MvvmCross,
            // which passes the request through its view dispatcher so it is shown on the main
            // thread.
            var shown = await Presenter.Show(request).ConfigureAwait(false);
            DidNavigate?.Invoke(this, args);
            return shown;
        }

        public async Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
        {
            var args = new MvxNavigateEventArgs(viewModel, NavigationMode.Close);
            WillClose?.Invoke(this, args);
            if (args.Cancel)
                return false;
            // As in Show, this stub closes through the presenter directly rather than through the
            // view dispatcher that MvvmCross uses.
            var closed = await Presenter.Close(viewModel).ConfigureAwait(false);
            DidClose?.Invoke(this, args);
            return closed;
        }

        public async Task<bool> ChangePresentation(MvxPresentationHint hint, CancellationToken cancellationToken = default)
        {
            var args = new ChangePresentationEventArgs(hint);
            WillChangePresentation?.Invoke(this, args);
            args.Result = await Presenter.ChangePresentation(hint).ConfigureAwait(false);
            DidChangePresentation?.Invoke(this, args);
            return args.Result == true;
        }
    }
}
