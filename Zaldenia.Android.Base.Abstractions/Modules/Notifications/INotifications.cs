/*
 * Declares a notifications module that is initialized asynchronously with an Android context, a
 * default channel and a notification description.
 */
using System.Threading.Tasks;
using Android.Content;
using Zaldenia.Android.Modules.Notifications.Abstractions;
using Zaldenia.Core;

namespace Zaldenia.Android.Base.Abstractions.Modules.Notifications
{
    public interface INotifications : IModule
    {
        Task<bool> Initialize(Context applicationContext, INotificationChannel defaultChannel, INotification notification);
    }
}
