/*
 * Describes the default channel that NotificationManager turns into an Android channel on Android
 * 8.0 and later. Unless set otherwise, it has default importance, lights and vibration on, and a
 * white light.
 */
using Android.App;
using Android.Graphics;
using Zaldenia.Android.Modules.Notifications.Abstractions;

namespace Zaldenia.Android.Modules.Notifications.Base
{
    public class NotificationChannel : INotificationChannel
    {
        public string ChannelId { get; set; }

        public string ChannelName { get; set; }

        public NotificationImportance Importance { get; set; } = NotificationImportance.Default;

        public bool EnableLights { get; set; } = true;

        public bool EnableVibration { get; set; } = true;

        public Color LightColor { get; set; } = Color.White;
    }
}
