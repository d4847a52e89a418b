// Stand-in for Android.App (Mono.Android): the application, activities and dialogs. Their lifecycle methods are called by the
// stand-in device (StandInDevice), in the order Android calls them; each lifecycle step is passed on to the application's callbacks.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>What the stand-in device does when an app starts an activity; the host program installs it.</summary>
    public interface IDevice
    {
        void StartActivity(Context context, Intent intent);
    }

    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }
    [Flags] public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000, Mutable = 0x02000000 }
    public enum NotificationImportance { Unspecified = -1000, None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
    }

    public class Application : Context
    {
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        public static Context Context { get; set; }

        /// <summary>The stand-in device that plays Android's part.</summary>
        public static IDevice Device { get; set; }

        private readonly List<IActivityLifecycleCallbacks> _callbacks = [];
        private string _packageName;

        public Application() { }
        /// <summary>
        /// Both arguments are ignored in this stub, unlike Mono.Android, where they tie the object
        /// to its Java peer.
        /// </summary>
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        /// <summary>
        /// The package name comes from the lowercased assembly name, while Android reads it from
        /// the app's manifest.
        /// </summary>
        public override string PackageName => _packageName ??= GetType().Assembly.GetName().Name?.ToLowerInvariant();
        public override Context ApplicationContext => this;

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnTrimMemory(TrimMemory level) { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Remove(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] callbacks;
            lock (_callbacks)
                callbacks = _callbacks.ToArray();
            foreach (var callback in callbacks)
                call(callback);
        }
    }

    public class Activity : ContextThemeWrapper
    {
        private Window _window;

        public Application Application { get; internal set; }
        public Intent Intent { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get; internal set; }
        public bool IsChangingConfigurations { get; internal set; }
        public Window Window => _window ??= new Window(this);
        public override Context ApplicationContext => (Context)Application ?? base.ApplicationContext;
        public virtual View CurrentFocus => Window.DecorView.FindFocus();

        /// <summary>Asks the device to close this activity; the device then pauses, stops and destroys it.</summary>
        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            // Without a StandInDevice only IsFinishing changes and no lifecycle steps follow,
            // where Android would go on to pause, stop and destroy the activity.
            IsFinishing = true;
            (Application.Device as StandInDevice)?.Finished(this);
        }

        public virtual void OnBackPressed() => Finish();

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // The result target is kept for every request code, even a negative one, which Android
            // treats as a plain StartActivity that returns no result.
            intent.ResultTo = (this, requestCode);
            StartActivity(intent);
        }

        public bool RequestWindowFeature(WindowFeatures featureId) => Window.Features.Add(featureId);
        public void SetContentView(View view) => Window.SetContentView(view);
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);

        protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnResume() => Application?.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application?.Dispatch(c => c.OnActivityDestroyed(this));
        protected virtual void OnSaveInstanceState(Bundle outState) => Application?.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        internal void PerformCreate(Bundle state) => OnCreate(state);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() { OnDestroy(); IsDestroyed = true; }
        internal void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);
        internal void PerformRestoreInstanceState(Bundle state) => OnRestoreInstanceState(state);
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class ContextThemeWrapper : Context { }

    /// <summary>A window over the activity, with its own decor view.</summary>
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) => Window = new Window(context);

        public Window Window { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; set; } = true;
        internal Action Cancel;

        /// <summary>The back key while the dialog shows: a cancelable dialog goes away, another stays.</summary>
        public void OnBackPressed()
        {
            if (Cancelable)
                (Cancel ?? Dismiss)();
        }

        public void Show()
        {
            IsShowing = true;
            (Application.Device as StandInDevice)?.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            IsShowing = false;
            (Application.Device as StandInDevice)?.Dialogs.Remove(this);
        }
    }
}
