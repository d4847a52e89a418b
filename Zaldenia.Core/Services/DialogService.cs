/*
 * Shows a dialog by navigating to a DialogViewModel built from a title, a body and the commands
 * the dialog offers.
 */
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Zaldenia.Core.Commands;
using Zaldenia.Core.ViewModels;

namespace Zaldenia.Core.Services;

public class DialogService() : BaseService, IDialogService
{
    public void RaiseDialog(string           title,
        string           body,
        params ZaldeniaCommand[] commands)
    {
        IMvxNavigationService navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();

        // The navigation task is not awaited, so RaiseDialog returns without waiting for the
        // navigation to finish.
        navigationService.Navigate(new DialogViewModel(title, body, commands));
    }
}
