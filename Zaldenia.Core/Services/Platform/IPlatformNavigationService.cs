/*
 * Closes a given view model instance, typed by TViewModel.
 */
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Zaldenia.Core.Services.Platform
{
    public interface IPlatformNavigationService
    {
        Task Close<TViewModel>(IMvxViewModel vm) where TViewModel : IMvxViewModel;
    }
}
