/*
 * Sets up Firebase push messaging and forwards tokens and notifications to the shared notification
 * controller. Initialize checks for Google Play services, stores the default notification template
 * and creates the default channel, in that order. It then fetches the current token. NewToken is
 * also called by the messaging service whenever Firebase issues a new token. ProcessNotification
 * either rebuilds a notification from the JSON extra on the intent that opened an activity, or
 * takes one directly, and hands it to the controller. The instance methods required by the
 * platform interface do no work and return true.
 */
using Android.Gms.Common;
using Android.Gms.Extensions;
using Android.OS;
using Firebase.Messaging;
using Zaldenia.Android.Modules.Notifications.Abstractions;
using Zaldenia.Android.Modules.Notifications.Utils;
using Zaldenia.Core.Controllers.Contracts;
using static Zaldenia.Core.Modules;
using System;
using Context = Android.Content.Context;
using NotificationChannel = Android.App.NotificationChannel;

namespace Zaldenia.Android.Modules.Notifications
{
    public class NotificationManager: IPlatformNotificationController
    {
        /// <summary>
        /// Resolved again on every access, so it reflects whatever is registered at call time.
        /// </summary>
        public static INotificationController NotificationController => DependencyResolver.Resolve<INotificationController>();

        //Initialize
        public static async Task<bool> Initialize(Context applicationContext, INotificationChannel defaultChannel, INotification notification)
        {
            // Without Play services no token can be fetched, so nothing is stored or created and
            // false is returned.
            if (!IsPlayServicesAvailable(applicationContext))
            {
                return false;
            }
            // Stored first, because the messaging service reads this template to build every
            // displayed notification.
            NotificationDataUtils.SetDefaultNotification(applicationContext, notification);
            CreateDefaultChannel(applicationContext, defaultChannel);

            // A null or empty token, including one from a failed fetch, is not forwarded, yet
            // Initialize still returns true.
            var token = await Token();
            if (!string.IsNullOrEmpty(token))
            {
                NewToken(token);
            }
            return true;
        }

        //New Token
        public static void NewToken(string token)
        {
            NotificationController?.UpdateDeviceToken(token);
        }
        
        //Get Token
        public static async Task<string> Token()
        {
            try
            {
                // Awaits the Firebase token task and converts the Java string result; a null
                // result gives null.
                var instanceId = await FirebaseMessaging.Instance.GetToken().AsAsync<Java.Lang.String>();
                return instanceId?.ToString();
            }
            catch (Java.IO.IOException ex)
            {
                // Only I/O failures are caught here; they are reported and give a null token.
                AppCenter?.TrackError(ex);
                return null;
            }
        }
        
        //Default Channel
        private static void CreateDefaultChannel(Context context, INotificationChannel channel)
        {
            // Channels exist only from Android 8.0 (API 26), so earlier versions skip this step.
            if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }
            var manager = global::Android.App.NotificationManager.FromContext(context);
            var androidChannel = new NotificationChannel(channel.ChannelId, channel.ChannelName, channel.Importance);
            androidChannel.EnableLights(channel.EnableLights);
            androidChannel.EnableVibration(channel.EnableVibration);
            androidChannel.LightColor = channel.LightColor;
            manager.CreateNotificationChannel(androidChannel);
        }

        //Play Services Available
        public static bool IsPlayServicesAvailable(Context context)
        {
            // Any result other than Success makes this return false, including errors the user
            // could resolve.
            var userResolvableError = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
            if (userResolvableError == ConnectionResult.Success)
            {
                return true;
            }

            var resolvable = GoogleApiAvailability.Instance.IsUserResolvableError(userResolvableError);
            return false;
        }

        //Process Notification Intent
        public static async Task ProcessNotification(global::Android.Content.Intent intent)
        {
            await ProcessNotification<BaseNotification>(intent);
        }

        public static async Task ProcessNotification<TNotification>(global::Android.Content.Intent intent) where TNotification : Zaldenia.Core.BL.Contracts.INotification
        {
            if (intent != null)
            {
                // The payload is the JSON that the messaging service puts on the tap intent. A
                // null intent, or one without the payload, is ignored.
                var data = intent.GetStringExtra(Common.Constants.NotificationPayload);
                if (!string.IsNullOrEmpty(data))
                {
                    await ProcessNotification(NotificationDataUtils.GetData<TNotification>(data));
                }
            }
        }

        //Process Notification Object
        public static async Task ProcessNotification(Zaldenia.Core.BL.Contracts.INotification notification)
        {
            await NotificationController.ProcessNotification(notification);
        }

        //Base methods to implement
        public async Task<bool> RegisterNotifications()
        {
            // These perform no work and always report success.
            return true;
        }

        public async Task<bool> UnRegisterNotifications()
        {
            return true;
        }

        public async Task<bool> UpdateNotifications()
        {   
            return true;
        }
    }
}
