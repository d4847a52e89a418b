using MvvmCross.ViewModels;

namespace Zaldenia.Core.ViewModels.Contracts
{
    /// <summary>The app's first view model; clearing the stack keeps it.</summary>
    public interface ISplashViewModel : IMvxViewModel
    {
    }
}
