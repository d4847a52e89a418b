/*
 * Application base that registers itself for activity lifecycle callbacks and tracks whether the
 * app is in the foreground. It notifies AppBaseController when that state changes, and it routes
 * interaction requests from IInteractionsService to the current activity. The foreground flag is
 * set by any activity resuming and cleared only when memory is trimmed at UiHidden level.
 * LoadModules is implemented by subclasses and is called from BaseSplash.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Core;
using Zaldenia.Core.Controllers;
using static Zaldenia.Core.Modules;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;

namespace Zaldenia.Android.Base.Mvx.Lifecycle
{
    public abstract class BaseApplication<TMvxAndroidSetup, TApplication> 
        : MvxAndroidApplication<TMvxAndroidSetup, TApplication>, IBaseApplication
        , Application.IActivityLifecycleCallbacks
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new() where TApplication : class, MvvmCross.ViewModels.IMvxApplication, new()
    {
        bool _isApplicationInForeground;

        protected BaseApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Task LoadModules();
        #region LifeCycle

        public override void OnCreate()
        {
            // The core assembly is given to DependencyResolver before base.OnCreate runs.
            DependencyResolver.SetCoreAssembly(GetType().Assembly);
            base.OnCreate();
            Platform.Init(this);
            
            var interactionsService = DependencyResolver.Resolve<IInteractionsService>();
            // Removing before adding keeps the handler subscribed once.
            interactionsService.OnInteractionRequest -= OnInteractionRequest;
            interactionsService.OnInteractionRequest += OnInteractionRequest;
            RegisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Requests are delivered only to a current activity that implements IBaseActivity;
        /// otherwise they are dropped.
        /// </summary>
        private static void OnInteractionRequest(object sender, InteractionRequestEventArgs e)
        {
            if (Platform.CurrentActivity is IBaseActivity activity)
                activity?.RequestInteraction(e);
        }

        /// <summary>
        /// Set to true by the clear-stack hint handler in BaseSetup.
        /// </summary>
        public bool ClearStack { get; set; }
        public bool IsApplicationInForeground
        {
            get => _isApplicationInForeground;
            // Only a real change calls AppBaseController, so repeated resumes do not fire
            // OnEnterForeground again.
            private set
            {
                if (_isApplicationInForeground == value) return;

                _isApplicationInForeground = value;

                if (_isApplicationInForeground)
                    AppBaseController.Instance?.OnEnterForeground();
                else
                    AppBaseController.Instance?.OnEnterBackground();
            }
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public override void OnTrimMemory(TrimMemory level)
        {
            // Trimming at UiHidden makes the flag false; any other level leaves it unchanged,
            // since true && true stays true and false stays false.
            IsApplicationInForeground &= level != TrimMemory.UiHidden;

            base.OnTrimMemory(level);
        }
        #endregion

        #region IActivityLifecycle

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) { }

        public void OnActivityDestroyed(Activity activity) { }

        public void OnActivityPaused(Activity activity) { }

        public void OnActivityResumed(Activity activity)
            => IsApplicationInForeground = true;

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

        public void OnActivityStarted(Activity activity) { }

        public void OnActivityStopped(Activity activity) { }
        #endregion
    }
}
