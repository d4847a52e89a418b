using System.Threading.Tasks;
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Core.Controllers.Contracts
{
    /// <summary>
    /// Declares no Init or IsInitialized, so callers get no initialization step or state to check
    /// before use. DeviceToken is get-only, and UpdateDeviceToken is the only member here that
    /// changes it.
    /// </summary>
    public interface INotificationController
    {
        /// <summary>
        /// Set of tags to recognize
        /// </summary>
        /// <returns></returns>
        string[] GetTags();

        /// <summary>
        /// Process bundle of notifications.
        /// </summary>
        /// <param name="Notification"></param>
        /// <returns></returns>
        Task ProcessNotification(INotification Notification);

        /// <summary>
        /// Process bundle of notifications and opens notification dialog.
        /// </summary>
        /// <param name="Notification"></param>
        /// <returns></returns>
        Task ProcessNotificationWithDialog(INotification Notification);

        /// <summary>
        /// System push notification DeviceToken
        /// </summary>
        string DeviceToken { get; }

        /// <summary>
        /// Updates Device Token
        /// </summary>
        /// <param name="deviceToken"></param>
        void UpdateDeviceToken(string deviceToken);

        /// <summary>
        /// Registers a local notification.
        /// </summary>
        /// <param name="notification"></param>
        void RegisterLocalNotification(IRegisterNotification notification);

        /// <summary>
        /// Unregisters a previously registered local notification.
        /// </summary>
        /// <param name="notification"></param>
        void UnregisterLocalNotification(IRegisterNotification notification);

        /// <summary>
        /// Deletes all currently registered notifications.
        /// </summary>
        void DeleteAllLocalNotifications();
    }
}
