// Stand-in for the Android SDK types that the framework names (Android.App, Android.Content, Android.Net, Android.Provider):
// plain objects that hold their data; the stand-in device records what is started instead of showing it.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _uri;
        private Uri(string uri) => _uri = uri;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => _uri;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        ClearTask = 0x00008000,
    }

    public class Intent : Java.Lang.Object
    {
        public Intent() { }
        public Intent(string action) => Action = action;
        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;
        public Intent(Context packageContext, Type type) => Component = type;

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Type Component { get; set; }
        public ActivityFlags Flags { get; set; }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }
    }

    public abstract class Context : Java.Lang.Object
    {
        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => Android.App.Application.Context?.PackageName;

        /// <summary>Hands the intent to the stand-in device, which starts the activity or records the system action.</summary>
        public virtual void StartActivity(Intent intent) => Android.App.Application.Device?.StartActivity(this, intent);
    }
}

namespace Android.App
{
    using Android.Content;

    /// <summary>What the stand-in device does when an app starts an activity; the host program installs it.</summary>
    public interface IDevice
    {
        void StartActivity(Context context, Intent intent);
    }

    public class Application : Context
    {
        public static Context Context { get; set; }

        /// <summary>The stand-in device that plays Android's part.</summary>
        public static IDevice Device { get; set; }

        private string _packageName;
        public override string PackageName => _packageName ??= GetType().Assembly.GetName().Name?.ToLowerInvariant();
        public override Context ApplicationContext => this;
    }

    public class Activity : Context
    {
        public bool IsFinishing { get; private set; }

        public virtual void Finish() => IsFinishing = true;
    }
}
