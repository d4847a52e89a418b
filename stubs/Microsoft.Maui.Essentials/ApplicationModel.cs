// Stand-in for Microsoft.Maui.ApplicationModel (Essentials): app info, the main thread, the browser and the current activity.
using System.Collections.Concurrent;
using System.Reflection;

namespace Microsoft.Maui.ApplicationModel
{
    public interface IAppInfo
    {
        string Name { get; }
        string PackageName { get; }
        Version Version { get; }
        string VersionString { get; }
        string BuildString { get; }
    }

    public static class AppInfo
    {
        private sealed class EntryAppInfo : IAppInfo
        {
            private static AssemblyName Entry => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName();
            public string Name => Entry.Name;
            public string PackageName => Entry.Name?.ToLowerInvariant();
            public Version Version => Entry.Version ?? new Version(1, 0);
            public string VersionString => Version.ToString();
            /// <summary>
            /// BuildString is the third part of the entry assembly's version in this stub, while
            /// MAUI on Android gives the package's version code.
            /// </summary>
            public string BuildString => Version.Build.ToString();
        }

        public static IAppInfo Current { get; } = new EntryAppInfo();
        public static string Name => Current.Name;
        public static Version Version => Current.Version;
        public static string BuildString => Current.BuildString;
    }

    /// <summary>The device's main (UI) thread: one dispatcher thread that runs queued work in order.</summary>
    public static class MainThread
    {
        private static readonly BlockingCollection<Action> Queue = new();
        private static readonly Thread Thread = StartThread();

        private static Thread StartThread()
        {
            var thread = new Thread(() =>
            {
                foreach (var action in Queue.GetConsumingEnumerable())
                {
                    // An exception from queued work is only written to the error stream and the
                    // loop goes on, unlike Android, where an unhandled exception on the main
                    // thread ends the app.
                    try { action(); }
                    catch (Exception e) { Console.Error.WriteLine("[MainThread] " + e); }
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
            return thread;
        }

        public static bool IsMainThread => Thread.CurrentThread == Thread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
                action();
            else
                Queue.Add(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(() => { action(); return true; });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(() =>
            {
                try { tcs.SetResult(func()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => InvokeOnMainThreadAsync<Task>(funcTask).Unwrap();

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => InvokeOnMainThreadAsync<Task<T>>(funcTask).Unwrap();
    }

    public enum BrowserLaunchMode { SystemPreferred = 0, External = 1 }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
    }

    /// <summary>Opens a URL the way the device does: as an ACTION_VIEW intent that the stand-in device receives.</summary>
    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode) => OpenAsync(uri, new BrowserLaunchOptions { LaunchMode = launchMode });

        /// <summary>
        /// The launch mode is ignored here, so every call sends a plain ACTION_VIEW intent, while
        /// MAUI on Android opens SystemPreferred links in a Custom Tab.
        /// </summary>
        public static Task<bool> OpenAsync(string uri, BrowserLaunchOptions options)
        {
            var context = Platform.CurrentActivity ?? Android.App.Application.Context;
            context?.StartActivity(new Android.Content.Intent("android.intent.action.VIEW", Android.Net.Uri.Parse(uri)));
            return Task.FromResult(context != null);
        }
    }

    /// <summary>The activity on top: Init(Application) follows the activities' lifecycle, Init(Activity, Bundle) sets it.</summary>
    public static class Platform
    {
        public static Android.App.Activity CurrentActivity { get; set; }

        public static void Init(Android.App.Application application) => application.RegisterActivityLifecycleCallbacks(new ActivityTracker());

        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) => CurrentActivity = activity;

        /// <summary>Essentials' own permission requests wait here; the stand-in makes none.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

        private class ActivityTracker : Android.App.Application.IActivityLifecycleCallbacks
        {
            public void OnActivityCreated(Android.App.Activity activity, Android.OS.Bundle savedInstanceState) => CurrentActivity = activity;
            public void OnActivityResumed(Android.App.Activity activity) => CurrentActivity = activity;
            public void OnActivityDestroyed(Android.App.Activity activity)
            {
                if (CurrentActivity == activity)
                    CurrentActivity = null;
            }
            public void OnActivityPaused(Android.App.Activity activity) { }
            public void OnActivitySaveInstanceState(Android.App.Activity activity, Android.OS.Bundle outState) { }
            public void OnActivityStarted(Android.App.Activity activity) { }
            public void OnActivityStopped(Android.App.Activity activity) { }
        }
    }
}
