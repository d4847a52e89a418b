/*
 * Describes the settings of an Android notification channel: its identifier, display name,
 * importance, and its light and vibration options.
 */
using Android.App;
using Android.Graphics;

namespace Zaldenia.Android.Modules.Notifications.Abstractions
{
    public interface INotificationChannel
    {
        string ChannelId { get; set; }
        string ChannelName { get; set; }
        NotificationImportance Importance { get; set; }
        bool EnableLights { get; set; }
        bool EnableVibration { get; set; }
        Color LightColor { get; set; }
    }
}
