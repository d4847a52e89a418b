using System;
using System.Threading.Tasks;
using Zaldenia.Core.Common.Contracts;
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Core.Controllers.Contracts
{
    /// <summary>
    /// Marked obsolete, so each reference raises a build warning. INotificationController declares
    /// the same tag, processing and local notification members. It has no IsInitialized, Init,
    /// PnsHandle or GetNotifications, and UpdateDeviceToken takes only a device token instead of a
    /// handle and token pair. Code moved to it must stop relying on those members.
    /// </summary>
    [Obsolete]
    public interface IBaseNotificationController
    {
        /// <summary>
        /// Indicates that controller is initialized by .Init() method.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Push Notification Service handle
        /// </summary>
        string PnsHandle { get; }

        /// <summary>
        /// System push notification DeviceToken
        /// </summary>
        string DeviceToken { get; }

        /// <summary>
        /// This method initializes notification controller and allows
        /// to track notification state. Note that calling this method
        /// doesn't initializes recognition of push notification tags.
        /// </summary>
        void Init();

        /// <summary>
        /// Set of tags to recognize
        /// </summary>
        /// <returns></returns>
        string[] GetTags();

        /// <summary>
        /// // Method to update push notification pns handle to active notification hub
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="deviceToken"></param>
        void UpdatePnsHandle(string handle, string deviceToken);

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
        /// Gets a lit of logged notifications.
        /// </summary>
        /// <returns></returns>
        IRegisterNotification[] GetNotifications();

        /// <summary>
        /// Deletes all currently registered notifications.
        /// </summary>
        void DeleteAllLocalNotifications();
    }
}
