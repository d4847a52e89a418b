// Stand-in for the notification and push parts of Android and its libraries: Android.App services, notifications, channels and
// pending intents, shared preferences (Android.Content, AndroidX.Preference), AndroidX Core notifications, Firebase Messaging
// (Xamarin.Firebase.Messaging), Play services availability (Xamarin.GooglePlayServices.Base) and its tasks as .NET tasks
// (Xamarin.GooglePlayServices.Tasks). The stand-in device keeps the posted notifications, the preferences and the app's push token,
// and delivers push messages and new tokens to the app's messaging service.
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute(string[] actions) : Attribute
    {
        public string[] Actions { get; } = actions;
    }

    /// <summary>An app component without a screen: the device creates it from its [Service] entry to hand it work.</summary>
    public abstract class Service : Context;

    /// <summary>A notification as the app built it: what the shade shows and the intent a tap sends.</summary>
    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public bool GroupSummary { get; internal set; }
        public string Group { get; internal set; }
        public int SmallIcon { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        internal int Id;

        public override string ToString() => Title + ": " + Text;
    }

    /// <summary>An intent the app hands to the system to send later for it (when its notification is tapped).</summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Intent _intent;

        private PendingIntent(Context context, Intent intent, PendingIntentFlags flags) => (_context, _intent, Flags) = (context, intent, flags);

        public PendingIntentFlags Flags { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new(context, intent, flags);

        /// <summary>Starts the activity, as from outside the app: in a new task.</summary>
        public void Send() => _context.StartActivity(_intent.AddFlags(ActivityFlags.NewTask));
    }

    public class NotificationChannel(string id, string name, NotificationImportance importance) : Java.Lang.Object
    {
        private bool _lights, _vibration;

        public string Id { get; } = id;
        public string Name { get; set; } = name;
        /// <summary>The user may turn a channel down, or off (None), in the app's notification settings.</summary>
        public NotificationImportance Importance { get; set; } = importance;
        public int LightColor { get; set; }

        public void EnableLights(bool lights) => _lights = lights;
        public void EnableVibration(bool vibration) => _vibration = vibration;
        public bool ShouldShowLights() => _lights;
        public bool ShouldVibrate() => _vibration;
    }

    /// <summary>The device's notification service: the app's channels, the notifications shown in the shade, and the user's switch.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new();
        private readonly Dictionary<int, Notification> _posted = new();

        public static NotificationManager FromContext(Context context) => context.GetSystemService(Context.NotificationService) as NotificationManager;

        /// <summary>Whether the user lets the app show notifications.</summary>
        public bool Enabled { get; set; } = true;

        public IReadOnlyList<Notification> Posted
        {
            get { lock (_posted) return _posted.Values.ToList(); }
        }

        public bool AreNotificationsEnabled() => Enabled;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
                _channels.TryAdd(channel.Id, channel);
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_channels)
                return _channels.GetValueOrDefault(channelId ?? "");
        }

        /// <summary>Shows the notification (in place of one with the same id); as on Android it is dropped when the user blocked the
        /// app's notifications or, from Android 8, when its channel does not exist or is off.</summary>
        public void Notify(int id, Notification notification)
        {
            if (!Enabled || Build.VERSION.SdkInt >= BuildVersionCodes.O && GetNotificationChannel(notification.ChannelId)?.Importance is null or NotificationImportance.None)
                return;
            notification.Id = id;
            lock (_posted)
                _posted[id] = notification;
        }

        public void Cancel(int id)
        {
            lock (_posted)
                _posted.Remove(id);
        }
    }
}

namespace Android.Content
{
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        void Apply();
    }

    /// <summary>A preferences file of the app, kept by the device in memory; an editor's changes are written when applied.</summary>
    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly Dictionary<string, object> _values = new();

        public string GetString(string key, string defValue)
        {
            lock (_values)
                return _values.GetValueOrDefault(key) as string ?? defValue;
        }

        public int GetInt(string key, int defValue)
        {
            lock (_values)
                return _values.GetValueOrDefault(key) is int value ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private class Editor(SharedPreferences preferences) : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly Dictionary<string, object> _changes = new();

            public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { _changes[key] = value; return this; }

            public void Apply()
            {
                lock (preferences._values)
                    foreach (var (key, value) in _changes)
                        preferences._values[key] = value;
            }
        }
    }
}

namespace AndroidX.Preference
{
    using Android.App;

    public static class PreferenceManager
    {
        /// <summary>The app's default preferences file ("package_preferences") on the device.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            ((StandInDevice)Application.Device).Preferences(context.PackageName + "_preferences");
    }
}

namespace AndroidX.Core.App
{
    using Android.App;

    public static class NotificationCompat
    {
        public class Builder(Context context, string channelId) : Java.Lang.Object
        {
            private readonly Notification _notification = new() { ChannelId = channelId };

            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _notification.AutoCancel = autoCancel; return this; }
            public Builder SetGroupSummary(bool isGroupSummary) { _notification.GroupSummary = isGroupSummary; return this; }
            public Builder SetGroup(string groupKey) { _notification.Group = groupKey; return this; }
            public Builder SetSmallIcon(int icon) { _notification.SmallIcon = icon; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            public Notification Build() => _notification;
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        private readonly Android.App.NotificationManager _manager;

        private NotificationManagerCompat(Context context) => _manager = Android.App.NotificationManager.FromContext(context);

        public static NotificationManagerCompat From(Context context) => new(context);

        public bool AreNotificationsEnabled() => _manager.AreNotificationsEnabled();
    }
}

namespace Android.Gms.Common
{
    using Android.App;

    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    /// <summary>Whether Play services are on the device (the stand-in device's switch); when missing, the user can install them.</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new();

        public int IsGooglePlayServicesAvailable(Context context) =>
            (Application.Device as StandInDevice)?.HasPlayServices == true ? ConnectionResult.Success : ConnectionResult.ServiceMissing;

        public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing;
    }
}

namespace Android.Gms.Extensions
{
    using Android.Gms.Tasks;

    public static class TasksExtensions
    {
        /// <summary>The Play services task as a .NET task: its result, or its exception when it failed.</summary>
        public static Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : Java.Lang.Object
        {
            var completion = new TaskCompletionSource<TResult>();
            task.AddOnCompleteListener(new Listener(done =>
            {
                if (done.IsSuccessful)
                    completion.SetResult((TResult)done.Result);
                else
                    completion.SetException(done.Exception);
            }));
            return completion.Task;
        }

        private class Listener(Action<Android.Gms.Tasks.Task> complete) : Java.Lang.Object, IOnCompleteListener
        {
            public void OnComplete(Android.Gms.Tasks.Task task) => complete(task);
        }
    }
}

namespace Firebase.Messaging
{
    using Android.App;

    /// <summary>The app's receiver of Firebase messages: the device creates it (from its [Service] entry) to deliver a message or a new token.</summary>
    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }

    /// <summary>A push message: its data, and the notification part (title, body) when the sender gave one.</summary>
    public class RemoteMessage(IDictionary<string, string> data, RemoteMessage.Notification notification = null) : Java.Lang.Object
    {
        public class Notification(string title, string body) : Java.Lang.Object
        {
            public string Title { get; } = title;
            public string Body { get; } = body;
        }

        public IDictionary<string, string> Data { get; } = data ?? new Dictionary<string, string>();

        public Notification GetNotification() => notification;
    }

    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new();

        /// <summary>The app's push token on the device; the task fails where Play services are missing.</summary>
        public Android.Gms.Tasks.Task GetToken() => Application.Device is StandInDevice { HasPlayServices: true } device
            ? new Android.Gms.Tasks.Task(new Java.Lang.String(device.PushToken))
            : new Android.Gms.Tasks.Task(null, new Java.IO.IOException("SERVICE_NOT_AVAILABLE"));
    }
}
