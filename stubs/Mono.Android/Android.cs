// Stand-in for the Android SDK types that the framework names (Android.App, Android.Content, Android.Net, Android.Provider, Android.OS):
// plain objects that hold their data; the stand-in device (StandInDevice) plays the system: it starts activities and records what it shows.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _uri;
        private Uri(string uri) => _uri = uri;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _uri.Contains(':') ? _uri[.._uri.IndexOf(':')] : null;

        /// <summary>The path part: for file and content URIs made here, the file's full path.</summary>
        public string Path => System.Uri.TryCreate(_uri, UriKind.Absolute, out var u) && u.Scheme != "market" ? System.Uri.UnescapeDataString(u.AbsolutePath) : null;

        public override string ToString() => _uri;
        public override bool Equals(object obj) => obj is Uri other && other._uri == _uri;
        public override int GetHashCode() => _uri.GetHashCode();
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";
        public const string ExtraChannelId = "android.provider.extra.CHANNEL_ID";

        public static class System
        {
            /// <summary>Whether the user let the app modify system settings (the device's switch).</summary>
            public static bool CanWriteSettings { get; set; }
            public static bool CanWrite(Android.Content.Context context) => CanWriteSettings;
        }
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionPickImages = "android.provider.action.PICK_IMAGES";
        public const string ExtraPickImagesMax = "android.provider.extra.PICK_IMAGES_MAX";
        public const string ExtraOutput = "output";
    }

    public static class CalendarContract
    {
        public static class Events
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");
        }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33, UpsideDownCake = 34 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device's API level (Android 14); whoever plays the device may set another.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;
        }
    }

    /// <summary>A key/value store, as intents, saved states and fragment arguments carry it.</summary>
    public class Bundle : Java.Lang.Object, IParcelable
    {
        internal readonly Dictionary<string, object> Values = new();

        public Bundle() { }
        public Bundle(Bundle other) => PutAll(other);

        public bool ContainsKey(string key) => Values.ContainsKey(key);
        public ICollection<string> KeySet() => Values.Keys;
        public object Get(string key) => Values.GetValueOrDefault(key);
        public void Put(string key, object value) => Values[key] = value;
        public void PutInt(string key, int value) => Values[key] = value;
        public int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public void PutString(string key, string value) => Values[key] = value;
        public string GetString(string key) => Values.GetValueOrDefault(key) as string;
        public void PutBoolean(string key, bool value) => Values[key] = value;
        public bool GetBoolean(string key, bool defaultValue = false) => Values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public void PutAll(Bundle other)
        {
            foreach (var (key, value) in other.Values)
                Values[key] = value;
        }
        public void Clear() => Values.Clear();
        public void PutLong(string key, long value) => Values[key] = value;
        public long GetLong(string key) => Values.GetValueOrDefault(key) is long value ? value : 0;
        public void PutDouble(string key, double value) => Values[key] = value;
        public void PutParcelableArray(string key, IParcelable[] value) => Values[key] = value;

        int IParcelable.DescribeContents() => 0;

        /// <summary>
        /// Every value is written as its ToString text, or null, so it can only be read back as a
        /// string, while Android's Bundle writes each value with its type.
        /// </summary>
        void IParcelable.WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
            dest.WriteInt(Values.Count);
            foreach (var (key, value) in Values)
            {
                dest.WriteString(key);
                dest.WriteString(value?.ToString());
            }
        }
    }

    public interface IParcelable
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
        Java.Lang.Object[] NewArray(int size);
    }

    [Flags]
    public enum ParcelableWriteFlags { None = 0, ReturnValue = 1 }

    /// <summary>A flat buffer of values, read back in the order they were written.</summary>
    public class Parcel : Java.Lang.Object
    {
        private readonly List<object> _values = [];
        private int _position;

        public static Parcel Obtain() => new();
        public void WriteString(string value) => _values.Add(value);
        public void WriteInt(int value) => _values.Add(value);
        /// <summary>
        /// Reads take the next stored value in list order and throw on a wrong type or past the
        /// end, while Android's Parcel reads bytes and gives 0 for an int read past the end.
        /// </summary>
        public string ReadString() => (string)_values[_position++];
        public int ReadInt() => (int)_values[_position++];
        /// <summary>
        /// The position counts values, not bytes as in Android, so SetDataPosition(0) rewinds, but
        /// byte offsets taken from Android code do not match here.
        /// </summary>
        public void SetDataPosition(int position) => _position = position;
    }

    public interface IBinder { }
}

namespace Android.Content
{
    using Android.OS;

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        ClearTask = 0x00008000,
        NewDocument = 0x00080000,
        ExcludeFromRecents = 0x00800000,
        ClearTop = 0x04000000,
        MultipleTask = 0x08000000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
    }

    public class ComponentName(string packageName, string className) : Java.Lang.Object
    {
        public string PackageName { get; } = packageName;
        public string ClassName { get; } = className;
    }

    public class ClipData : Java.Lang.Object
    {
        public class Item(Android.Net.Uri uri) : Java.Lang.Object
        {
            public Android.Net.Uri Uri { get; } = uri;
        }

        private readonly List<Item> _items;
        public ClipData(IEnumerable<Android.Net.Uri> uris) => _items = uris.Select(u => new Item(u)).ToList();
        public int ItemCount => _items.Count;
        public Item GetItemAt(int index) => _items[index];
    }

    public class ActivityNotFoundException(string message = null) : Java.Lang.Exception(message);

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) => Action = action;
        public Intent(string action, Android.Net.Uri uri) : this(action) => Data = uri;
        /// <summary>
        /// The context is ignored and the .NET type itself is kept as Component, where Android
        /// builds a ComponentName from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) => Component = type;

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public Type Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public ClipData ClipData { get; set; }
        public List<string> Categories { get; } = [];
        /// <summary>
        /// Extras always exists here, even when nothing was put, while Android's Intent gives null
        /// for Extras then.
        /// </summary>
        public Bundle Extras { get; } = new();

        /// <summary>The activity and request code that wait for this intent's result (set by StartActivityForResult).</summary>
        internal (Android.App.Activity Activity, int RequestCode)? ResultTo { get; set; }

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

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        public Intent PutExtra(string name, string value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, long value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { Extras.Put(name, value); return this; }

        public object GetExtra(string name) => Extras.Get(name);
        public string GetStringExtra(string name) => Extras.Get(name) as string;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.Get(name) is bool b ? b : defaultValue;
        public int GetIntExtra(string name, int defaultValue) => Extras.Get(name) is int i ? i : defaultValue;
        public Java.Lang.Object GetParcelableExtra(string name) => Extras.Get(name) as Java.Lang.Object;

        /// <summary>The component that would handle the intent on this device, or null when none does.</summary>
        public ComponentName ResolveActivity(Android.Content.PM.PackageManager pm) => pm?.Resolve(this);

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        public override string ToString() =>
            $"Intent {{ {Action ?? Component?.Name}{(Data != null ? " " + Data : "")}{(Type != null ? " type=" + Type : "")}{string.Concat(Extras.Values.Select(e => $" {e.Key}={(e.Value is string[] a ? string.Join(",", a) : e.Value)}"))} }}";
    }

    /// <summary>Reads what a URI points to: file and content URIs made on this device point to files.</summary>
    public class ContentResolver : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> MimeTypes = new()
        {
            [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".png"] = "image/png", [".gif"] = "image/gif",
            [".mp4"] = "video/mp4", [".pdf"] = "application/pdf", [".txt"] = "text/plain",
        };

        /// <summary>
        /// Only the extensions in the table above get a type, and any other gives null, while
        /// Android asks the content provider behind the URI.
        /// </summary>
        public string GetType(Android.Net.Uri uri) => uri?.Path is { } path ? MimeTypes.GetValueOrDefault(System.IO.Path.GetExtension(path).ToLowerInvariant()) : null;

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path ?? throw new FileNotFoundException(uri.ToString()));
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string PrintService = "print";
        public const string NotificationService = "notification";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => Android.App.Application.Context?.PackageName;

        /// <summary>Hands the intent to the stand-in device, which starts the activity or records the system action.</summary>
        public virtual void StartActivity(Intent intent) => Android.App.Application.Device?.StartActivity(this, intent);

        /// <summary>
        /// The options bundle is dropped here, unlike Android, which applies it to the launch.
        /// </summary>
        public virtual void StartActivity(Intent intent, Bundle options) => StartActivity(intent);

        public virtual Android.Content.PM.PackageManager PackageManager => (Android.App.Application.Device as Android.App.StandInDevice)?.PackageManager;
        public virtual ContentResolver ContentResolver { get; } = new();
        public virtual Android.Content.Res.Resources Resources => ApplicationContext is { } app && app != this ? app.Resources : _resources;
        public virtual Android.Content.Res.AssetManager Assets => Resources.Assets;
        public virtual Java.IO.File FilesDir => Folder("files");
        public virtual Java.IO.File ExternalCacheDir => Folder("cache");
        public virtual object GetSystemService(string name) => (Android.App.Application.Device as Android.App.StandInDevice)?.GetSystemService(name);

        private readonly Android.Content.Res.Resources _resources = new();

        private Java.IO.File Folder(string name) =>
            new(Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zaldenia-device", PackageName ?? "app", name)).FullName);
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    /// <summary>What is installed on the stand-in device: every standard action has a handler, the features are switchable.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureTelephony = "android.hardware.telephony";

        public HashSet<string> Features { get; } = [FeatureTelephony];
        public HashSet<string> InstalledPackages { get; } = [];
        /// <summary>Actions no app on the device handles.</summary>
        public HashSet<string> UnhandledActions { get; } = [];

        public bool HasSystemFeature(string name) => Features.Contains(name);

        public Intent GetLaunchIntentForPackage(string packageName) =>
            InstalledPackages.Contains(packageName) ? new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).PutExtra("package", packageName) : null;

        /// <summary>
        /// Any intent with a component resolves here whether or not such an activity exists, and
        /// any other action resolves to a package named android unless it is listed as unhandled,
        /// while Android matches the intent filters of installed apps.
        /// </summary>
        internal ComponentName Resolve(Intent intent) =>
            intent.Component != null ? new ComponentName(null, intent.Component.FullName)
            : UnhandledActions.Contains(intent.Action) ? null : new ComponentName("android", intent.Action);
    }
}

namespace Android.Content.Res
{
    /// <summary>The app's packaged resources: whoever installs the app adds them by type and name.</summary>
    public class Resources : Java.Lang.Object
    {
        private readonly Dictionary<(string Type, string Name), int> _ids = new();
        private readonly Dictionary<int, object> _values = new();

        public class NotFoundException(string message) : Java.Lang.Exception(message);

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new();
        public AssetManager Assets { get; } = new();

        /// <summary>Adds a resource (a string, a drawable...) and returns its id.</summary>
        public int Add(string type, string name, object value)
        {
            if (!_ids.TryGetValue((type, name), out var id))
                _ids[(type, name)] = id = 0x7f000001 + _ids.Count;
            _values[id] = value;
            return id;
        }

        public int GetIdentifier(string name, string defType, string defPackage) => _ids.GetValueOrDefault((defType, name));

        public object GetValue(int id) => _values.TryGetValue(id, out var value) ? value : throw new NotFoundException("Resource ID #0x" + id.ToString("x"));

        public string GetString(int id) => (string)GetValue(id);
    }

    /// <summary>The app's assets: files under one folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public string Folder { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        public Stream Open(string fileName) => File.OpenRead(System.IO.Path.Combine(Folder, fileName));
    }

    public class ColorStateList(int[][] states, int[] colors) : Java.Lang.Object
    {
        public int[][] States { get; } = states;
        public int[] Colors { get; } = colors;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string WriteContacts = "android.permission.WRITE_CONTACTS";
            public const string WriteSettings = "android.permission.WRITE_SETTINGS";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }

    public static class Resource
    {
        public static class Attribute
        {
            public const int StateEnabled = 16842910;
            public const int StateChecked = 16842912;
            public const int StatePressed = 16842919;
        }

        public static class Id
        {
            public const int Content = 16908290;
        }
    }
}
