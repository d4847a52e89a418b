/*
 * Plugs notifications into the app's module system. Loading registers one NotificationManager
 * instance as the platform notification controller, and unloading does nothing. Initialize passes
 * straight to the static NotificationManager.Initialize and returns false when Play services are
 * missing.
 */
using System.Reflection;
using Android.Content;
using Zaldenia.Android.Base.Abstractions.Modules.Notifications;
using Zaldenia.Android.Modules.Notifications.Abstractions;
using Zaldenia.Core;
using Zaldenia.Core.Controllers.Contracts;

namespace Zaldenia.Android.Modules.Notifications
{
    public class NotificationsModule : INotifications
    {
        public Task<bool> TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver)
        {
            // The registered instance only serves the interface's no-op methods.
            dependencyResolver.RegisterSingleton<IPlatformNotificationController>(new NotificationManager());
            return Task.FromResult(true);
        }

        public Task<bool> TryUnload()
        {
            return Task.FromResult(true);
        }

        public async Task<bool> Initialize(Context applicationContext, INotificationChannel defaultChannel, INotification notification)
        {
            return await NotificationManager.Initialize(applicationContext, defaultChannel, notification);
        }
    }
}
