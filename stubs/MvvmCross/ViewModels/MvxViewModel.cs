// Stand-in for MvvmCross view models (MvvmCross.ViewModels): property change notification and the view-model lifecycle.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        void Prepare();
        Task Initialize();
        Task InitializeTask { get; set; }
    }

    public interface IMvxViewModel<in TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    /// <summary>A view model that hands a result back: whoever opens it sets the completion source, and it completes it with the result.</summary>
    public interface IMvxViewModelResult<TResult> : IMvxViewModel
    {
        TaskCompletionSource<object> CloseCompletionSource { get; set; }
    }

    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([CallerMemberName] string whichProperty = "") =>
            RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public void RaisePropertyChanged<T>(Expression<Func<T>> property) =>
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

        /// <summary>
        /// Invokes the handlers at once on the calling thread and returns nothing. MvvmCross's
        /// version returns a task and, by default, raises the event on the main thread through its
        /// dispatcher.
        /// </summary>
        public virtual void RaisePropertyChanged(PropertyChangedEventArgs changedArgs) => PropertyChanged?.Invoke(this, changedArgs);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public Task InitializeTask { get; set; }

        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
    }

    public abstract class MvxNavigationViewModel : MvxViewModel
    {
        protected MvxNavigationViewModel(ILoggerFactory logFactory, IMvxNavigationService navigationService)
        {
            LoggerFactory = logFactory;
            NavigationService = navigationService;
        }

        protected ILoggerFactory LoggerFactory { get; }

        protected virtual IMvxNavigationService NavigationService { get; }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle(IDictionary<string, string> data = null) : IMvxBundle
    {
        public IDictionary<string, string> Data { get; } = data ?? new Dictionary<string, string>();
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest() { }
        public MvxViewModelRequest(Type viewModelType) => ViewModelType = viewModelType;

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> PresentationValues { get; set; }
    }

    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(Type viewModelType) : base(viewModelType) { }
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) : base(viewModelInstance.GetType()) => ViewModelInstance = viewModelInstance;

        public IMvxViewModel ViewModelInstance { get; set; }
    }
}
