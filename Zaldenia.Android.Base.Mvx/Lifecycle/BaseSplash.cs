/*
 * Splash activity base that registers the application as the IBaseApplication singleton and then
 * loads its modules.
 */
using Android.OS;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels;
using Zaldenia.Core.ViewModels.Contracts;
using MvvmCross;

namespace Zaldenia.Android.Base.Mvx.Lifecycle
{
    public abstract class BaseSplash<T> : BaseActivity<T> where T : ViewModel, ISplashViewModel
    {
        /// <summary>
        /// async void: OnCreate returns to Android before LoadModules finishes. Registration
        /// happens before loading, so the clear-stack handler can resolve the application.
        /// </summary>
        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            if (Application != null)
            {
                MvvmCross.Mvx.IoCProvider.RegisterSingleton((IBaseApplication)Application);
                await ((IBaseApplication)Application)?.LoadModules();
            }
        }
    }
}
