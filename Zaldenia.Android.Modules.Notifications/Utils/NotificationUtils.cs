/*
 * Helpers that open the system notification settings for the app and check whether notifications
 * can be shown. CanReceiveNotifications needs the app-wide switch to be on. On Android 8.0 and
 * later it also needs an existing channel whose importance is not None.
 */
using Android.Content;
using Android.OS;
using Android.Net;
using Android.Provider;
using AndroidX.Core.App;
using Notification = Android.App.Notification;
using NotificationChannel = Android.App.NotificationChannel;

namespace Zaldenia.Android.Modules.Notifications.Utils
{
    public static class NotificationUtils
    {   
        public static void OpenChannelSettings(Context context, string channelId)
        {
            var intent = new Intent(Settings.ActionAppNotificationSettings);
            intent.PutExtra(Settings.ExtraAppPackage, context.PackageName);
            intent.PutExtra(Settings.ExtraChannelId, channelId);
            context.StartActivity(intent);
        }
        
        public static void OpenNotificationSettings(Context context)
        {
            // Before Android 8.0 there is no app notification settings screen to target, so the
            // app details page is opened instead, addressed by a package: URI.
            if (global::Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var intent = new Intent(Settings.ActionAppNotificationSettings);
                intent.PutExtra(Settings.ExtraAppPackage, context.PackageName);
                context.StartActivity(intent);
            }
            else
            {
                var intent = new Intent(Settings.ActionApplicationDetailsSettings);
                intent.SetData(global::Android.Net.Uri.Parse("package:" + context.PackageName));
                context.StartActivity(intent);
            }
        }

        public static bool CanReceiveNotifications(Context context, string channelId)
        {
            return NotificationsEnabled(context) && ChannelEnabled(context, channelId);
        }

        public static bool NotificationsEnabled(Context context)
        {
            // Reflects the user's app-wide notification switch on every Android version.
            return NotificationManagerCompat.From(context).AreNotificationsEnabled();
        }

        public static bool ChannelEnabled(Context context, string channelId)
        {
            // Older versions have no channels, so only the app-wide setting matters there.
            if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return true;
            }

            // An empty id cannot name a channel.
            if (string.IsNullOrEmpty(channelId))
            {
                return false;
            }

            if (context.GetSystemService(Context.NotificationService) is not global::Android.App.NotificationManager manager)
            {
                return false;
            }

            // A channel that was never created, or was deleted, comes back null and counts as
            // disabled.
            var channel = manager.GetNotificationChannel(channelId);
            if (channel == null)
            {
                return false;
            }

            // A channel has importance None when the user turns it off.
            return channel.Importance != global::Android.App.NotificationImportance.None;
        }
    }
}
