/*
 * Receives Firebase messages and either shows them as local notifications or passes them on
 * silently. The title and body from the notification part are merged with the data entries into
 * one dictionary. If that dictionary has a non-blank title or body and a default template is
 * stored, the template is filled in, given a fresh id and posted. Its tap intent carries the
 * template as JSON for NotificationManager.ProcessNotification to read back. Otherwise the data
 * goes to the controller as a SilentNotification. New tokens are saved to preferences and then
 * forwarded.
 */
using Android.App;
using Android.Content;
using Firebase.Messaging;
using Zaldenia.Android.Modules.Notifications.Base;
using Zaldenia.Android.Modules.Notifications.Utils;
using Zaldenia.Core.BL.Contracts;
using AndroidX.Core.App;

namespace Zaldenia.Android.Modules.Notifications.Services
{
    /// <summary>
    /// Exported with the messaging event filter so Firebase can deliver messages and token updates
    /// here.
    /// </summary>
    [Service(Exported = true)]
    [IntentFilter(new []{ "com.google.firebase.MESSAGING_EVENT" })]
    public class NotificationMessagingService : FirebaseMessagingService
    {
        public override async void OnMessageReceived(RemoteMessage message)
        {
            if (message == null)
            {
                return;   
            }
            var data = new Dictionary<string, string>();
            var messageNotification = message.GetNotification();
            if (messageNotification != null)
            {
                if (!string.IsNullOrEmpty(messageNotification.Title))
                {
                    data.Add("title", messageNotification.Title);
                }
                if (!string.IsNullOrEmpty(messageNotification.Body))
                {
                    data.Add("body", messageNotification.Body);
                }
            }

            if (message.Data != null && message.Data.Count > 0)
            {
                // A data entry is added only when its key is not yet present, so a data title or
                // body never overrides the notification part.
                foreach (var (key, value) in message.Data)
                {
                    if (!data.ContainsKey(key))
                    {
                        data.Add(key, value);
                    }
                }
            }
            
            // Example: a data-only message with title "Hi" is shown, while one with only a blank
            // body and no title takes the silent path.
            if ((data.ContainsKey("title") && !string.IsNullOrWhiteSpace(data["title"])) || (data.ContainsKey("body") && !string.IsNullOrWhiteSpace(data["body"])))
            {
                // Each call deserializes a fresh copy from preferences, so filling it in leaves
                // the stored template unchanged.
                var notification = NotificationDataUtils.GetDefaultNotification(this);
                if (notification == null)
                {
                    await NotificationManager.ProcessNotification(new SilentNotification(data));
                    return;
                }
                if (data.Count > 0)
                {
                    if (data.ContainsKey("id"))
                    {
                        notification.Id = data["id"];
                    }
                    if (data.ContainsKey("title"))
                    {
                        notification.Title = data["title"];
                    }
                    if (data.ContainsKey("message"))
                    {
                        notification.Description = data["message"];
                    }
                    // body is applied after message, so when both keys exist the body text wins.
                    if (data.ContainsKey("body"))
                    {
                        notification.Description = data["body"];
                    }
                    notification.Data = data;
                }
                // A new sequential id per message keeps earlier notifications on screen and also
                // serves as the pending intent request code.
                notification.NotificationId = NotificationDataUtils.GetNewNotificationId(this);
                
                var builder = new NotificationCompat.Builder(this, notification.ChannelId);
                builder.SetContentTitle(notification.Title);
                builder.SetContentText(notification.Description);
                builder.SetAutoCancel(notification.AutoCancel);
                builder.SetGroupSummary(notification.GroupSummary);
                builder.SetGroup(notification.Group);
                builder.SetSmallIcon(notification.SmallIcon);
                var intent = new Intent();
                if (notification.ShowClass != null)
                {
                    intent = new Intent(this, notification.ShowClass);
                    // ClearTop removes activities above an existing instance of the target
                    // activity.
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra(Common.Constants.NotificationPayload, NotificationDataUtils.SetData(notification));
                }
                var pendingIntentFlags = notification.PendingIntentFlags;
                if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.S)
                {
                    // Android 12 (API 31) requires pending intents to declare mutability, so
                    // Immutable is added to the configured flags.
                    pendingIntentFlags |= PendingIntentFlags.Immutable;
                }
                var pendingIntent = PendingIntent.GetActivity(this, notification.NotificationId, intent, pendingIntentFlags);
                builder.SetContentIntent(pendingIntent);
                var notify = builder.Build();
                var manager = global::Android.App.NotificationManager.FromContext(this);
                manager?.Notify(notification.NotificationId, notify);
            }
            else
            {
                await NotificationManager.ProcessNotification(new SilentNotification(data));
            }
        }

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            // Saved before being forwarded, so GetToken can return it later.
            NotificationDataUtils.SetToken(this, token);
            NotificationManager.NewToken(token);
        }
    }
}
