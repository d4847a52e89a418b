/*
 * Keys for values kept in the default shared preferences, and the name of the intent extra that
 * carries the notification JSON payload.
 */
using Android.App;

namespace Zaldenia.Android.Modules.Notifications.Common
{
    public static class Constants
    {
        public const string FcmToken = "FCMtoken";
        public const string DefaultNotification = "default_notification";
        public const string LastNotificationId = "uniqueID";
        public const string Tags = "tags";
        public const string NotificationPayload = "notification_payload";
    }
}
