/*
 * Sends a restored activity back to the splash view model when its saved state came from another
 * Application instance. OnSaveInstanceState stores the Application's hash code, and
 * NavigateToSplash compares it on restore.
 */
using Android.OS;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels;
using Zaldenia.Core.ViewModels.Contracts;
using MvvmCross;

namespace Zaldenia.Android.Base.Mvx.Lifecycle;

public abstract class BaseActivity<TViewModel, TSplashViewModel> : BaseActivity<TViewModel>, IBaseActivity
    where TViewModel : ViewModel
    where TSplashViewModel : ViewModel, ISplashViewModel
{
    private const string ActivityId = "ID";

    protected override void NavigateToSplash(Bundle bundle)
    {
        // A null bundle means a fresh start with nothing restored, so there is no redirect.
        if (bundle == null) return;

        if(Application.GetHashCode().Equals(bundle.GetInt(ActivityId))) return;
        
        var navigationService = MvvmCross.Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
        
        // The stack is cleared first so that the splash becomes the only screen.
        navigationService.ClearStackAndContinueWith(() => 
            navigationService.Navigate<TSplashViewModel>());
    }

    protected override void OnSaveInstanceState(Bundle outState)
    {
        outState.PutInt(ActivityId, Application.GetHashCode());
        base.OnSaveInstanceState(outState);
    }
}
