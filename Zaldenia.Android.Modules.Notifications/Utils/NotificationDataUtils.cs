/*
 * Converts objects to and from JSON with Newtonsoft.Json. It keeps notification state in the app's
 * default shared preferences: the default notification template, the last notification id and the
 * Firebase token. Writes use Apply, which saves in the background.
 */
using Android.Content;
using AndroidX.Preference;
using Zaldenia.Android.Modules.Notifications.Abstractions;
using Zaldenia.Android.Modules.Notifications.Base;
using Newtonsoft.Json;

namespace Zaldenia.Android.Modules.Notifications.Utils
{
    public static class NotificationDataUtils
    {
        public static T GetData<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data);
        }

        public static string SetData<T>(T data)
        {
            return JsonConvert.SerializeObject(data);
        }
        
        public static void SetDefaultNotification(Context context, INotification notification)
        {
            var data = SetData(notification);
            // Newtonsoft serializes the runtime object, so all public properties of the concrete
            // template type are stored.
            PreferenceManager.GetDefaultSharedPreferences(context).Edit()?.PutString(Common.Constants.DefaultNotification, data)?.Apply();
        }
        public static Zaldenia.Android.Modules.Notifications.Base.Notification GetDefaultNotification(Context context)
        {
            // With no stored template this returns null, which the messaging service treats as the
            // silent path.
            var data = PreferenceManager.GetDefaultSharedPreferences(context).GetString(Common.Constants.DefaultNotification, "");
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            return GetData<Zaldenia.Android.Modules.Notifications.Base.Notification>(data);
        }
        
        public static int GetNewNotificationId(Context context)
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(context);
            // Starts at 0 when nothing is stored (-1 + 1); after that each call returns the stored
            // value plus one, for example 4 after 3.
            var newId = preferences.GetInt(Common.Constants.LastNotificationId, -1) + 1;
            preferences.Edit()?.PutInt(Common.Constants.LastNotificationId, newId)?.Apply();
            return newId;
        }
        
        public static void SetToken(Context context, string token)
        {
            PreferenceManager.GetDefaultSharedPreferences(context).Edit()?.PutString(Common.Constants.FcmToken, token)?.Apply();
        }

        public static string GetToken(Context context)
        {
            // Returns an empty string if no token was saved.
            return PreferenceManager.GetDefaultSharedPreferences(context).GetString(Common.Constants.FcmToken, "");
        }
    }
}
