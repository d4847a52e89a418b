/*
 * Holds the template for a displayed notification. NotificationDataUtils stores it as JSON. For
 * each incoming message it is read back, filled with that message's title, text and data, and
 * built into an Android notification.
 */
using Android.App;
using Android.Graphics;
using Zaldenia.Android.Modules.Notifications.Abstractions;

namespace Zaldenia.Android.Modules.Notifications.Base
{
    public class Notification : INotification
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public int Color { get; set; }

        /// <summary>
        /// Passed to SetAutoCancel, so unless changed, tapping the notification dismisses it.
        /// </summary>
        public bool AutoCancel { get; set; } = true;

        public bool GroupSummary { get; set; }

        public string Group { get; set; }

        public int SmallIcon { get; set; }

        public int LargeIcon { get; set; }

        public Type? ShowClass { get; set; }

        public int NotificationId { get; set; }

        public DateTime Date { get; set; }

        public Dictionary<string, string> Data { get; set; }

        public string Id { get; set; }
        
        /// <summary>
        /// Used as the pending intent flags; on Android 12 and later Immutable is added to them.
        /// </summary>
        public PendingIntentFlags PendingIntentFlags { get; set; } = PendingIntentFlags.CancelCurrent;

        public string ChannelId { get; set; }

        public string ChannelName { get; set; }
    }
}
