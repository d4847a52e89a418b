// Stand-in for Firebase.Analytics.FirebaseAnalytics (Xamarin.Firebase.Analytics): records (and logs) the events and
// the collection switch it is given, and sends nothing.
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        private static FirebaseAnalytics _instance;

        public static class Event
        {
            public const string ScreenView = "screen_view";
        }

        public List<(string Name, Bundle Parameters)> Events { get; } = [];
        public bool AnalyticsCollectionEnabled { get; private set; }

        public static FirebaseAnalytics GetInstance(Context context) => _instance ??= new FirebaseAnalytics();

        /// <summary>
        /// The real LogEvent sends the event to Firebase; this stub only stores it in Events and
        /// prints it.
        /// </summary>
        public void LogEvent(string name, Bundle parameters)
        {
            lock (Events)
                Events.Add((name, parameters));
            Console.WriteLine($"[FirebaseAnalytics] {name} ({string.Join(", ", parameters?.KeySet() ?? [])})");
        }

        public void SetAnalyticsCollectionEnabled(bool enabled)
        {
            AnalyticsCollectionEnabled = enabled;
            Console.WriteLine($"[FirebaseAnalytics] collection enabled: {enabled}");
        }
    }
}
