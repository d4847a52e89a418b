// Stand-in for MvvmCross presenters (MvvmCross.Presenters): the contract a platform presenter fulfils, and presentation hints.
using MvvmCross.ViewModels;

namespace MvvmCross.ViewModels
{
    public class MvxPresentationHint
    {
        public MvxPresentationHint() : this((MvxBundle)null) { }
        public MvxPresentationHint(MvxBundle body) => Body = body ?? new MvxBundle();

        public MvxBundle Body { get; }
    }
}

namespace MvvmCross.Presenters.Hints
{
    public class MvxPagePresentationHint(Type viewModel) : MvxPresentationHint
    {
        public Type ViewModel { get; } = viewModel;
    }
}

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel viewModel);
        void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint;
    }

    /// <summary>Base of platform presenters: runs the hint handlers that were added for a hint's type.</summary>
    public abstract class MvxViewPresenter : IMvxViewPresenter
    {
        private readonly Dictionary<Type, Func<MvxPresentationHint, Task<bool>>> _presentationHintHandlers = new();

        public abstract Task<bool> Show(MvxViewModelRequest request);
        public abstract Task<bool> Close(IMvxViewModel viewModel);

        public void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint =>
            _presentationHintHandlers[typeof(THint)] = hint => action((THint)hint);

        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint) =>
            _presentationHintHandlers.TryGetValue(hint.GetType(), out var handler) ? handler(hint) : Task.FromResult(false);
    }
}
