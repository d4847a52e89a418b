/*
 * View model receiving background, foreground, start and close callbacks for the application.
 */
using MvvmCross.ViewModels;

namespace Zaldenia.Core.ViewModels.Contracts
{
    public interface ILifeCycleViewModel : IMvxViewModel
    {
        void OnEnterBackground();
        void OnEnterForeground();

        void OnApplicationStart();
        void OnApplicationClose();

    }
}
