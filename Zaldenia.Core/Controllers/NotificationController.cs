/*
 * Serves as the base for notification controllers: subclasses supply tags and the handling of
 * incoming notifications, while this class keeps local notification registrations in the data
 * cache. The stored type is the first loaded type that implements IRegisterNotification. The
 * cache's generic GetItems, SaveItem and DeleteItems methods, and Enumerable.Cast, are closed over
 * it by reflection and cached per instance. Register, unregister and delete-all each write to the
 * cache and then raise a static event, so one subscription hears from every controller instance,
 * with that instance as sender.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Common;
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.DL.Contracts;

namespace Zaldenia.Core.Controllers
{
    public abstract class NotificationController : INotificationController
    {

        #region None Virtual

        System.Type _registerNotificationType;
        System.Reflection.MethodInfo _getitemsMethodInfo;
        System.Reflection.MethodInfo _SaveItemMethodInfo;
        System.Reflection.MethodInfo _DeleteItemsMethodInfo;
        /// <summary>
        /// Turns an IRegisterNotification sequence into one typed as the concrete type, which the
        /// reflected DeleteItems expects.
        /// </summary>
        System.Reflection.MethodInfo _castMethodInfo;

        #endregion

        #region Abstracts
        
        public abstract string[] GetTags();
        public abstract Task ProcessNotification(INotification Notification);

        public abstract Task ProcessNotificationWithDialog(INotification Notification);

        #endregion

        #region Properties

        public static event EventHandler<IRegisterNotification> OnRegisterLocalNotification;
        public static event EventHandler<IRegisterNotification> OnUnregisterLocalNotification;
        public static event EventHandler OnDeleteAllLocalNotifications;

        /// <summary>
        /// Set by UpdateDeviceToken; nothing else here reads it.
        /// </summary>
        public virtual string DeviceToken { get; set; }

        #endregion

        #region Virtual methods

        public virtual void UpdateDeviceToken(string deviceToken)
        {
            this.DeviceToken = deviceToken;
        }

        #endregion

        #region Other Methods

        protected void RaiseOnRegisterLocalNotification(IRegisterNotification notification)
        {
            OnRegisterLocalNotification?.Invoke(this, notification);
        }

        protected void RaiseOnUnregisterLocalNotification(IRegisterNotification notification)
        {
            OnUnregisterLocalNotification?.Invoke(this, notification);
        }

        protected void RaiseOnDeleteAllLocalNotifications()
        {
            OnDeleteAllLocalNotifications?.Invoke(this, System.EventArgs.Empty);
        }

        public void RegisterLocalNotification(IRegisterNotification notification)
        {
            // When the method info is null the save is skipped, but the event below still fires.
            this.SaveItemMethodInfo?.Invoke(Modules.DataCache, new object[] { notification });
            this.RaiseOnRegisterLocalNotification(notification);
        }

        public void UnregisterLocalNotification(IRegisterNotification notification)
        {
            // Ids are compared after ToLower, so "Reminder-1" removes a stored "reminder-1". When
            // both ids are null, null equals null and every stored item with a null Id matches.
            // Cast is static, hence the null target.
            var items = this.CastMethodInfo?.Invoke(null, new object[] { GetNotifications().Where(i => i.Id?.ToLower() == notification.Id?.ToLower()) });
            this.DeleteItemsMethodInfo?.Invoke(Modules.DataCache, new object[] { items });
            this.RaiseOnUnregisterLocalNotification(notification);
        }

        public void DeleteAllLocalNotifications()
        {
            // Every stored registration is passed to DeleteItems, not only those made through this
            // instance.
            var items = this.CastMethodInfo?.Invoke(null, new object[] { this.GetNotifications() });
            this.DeleteItemsMethodInfo?.Invoke(Modules.DataCache, new object[] { items });
            this.RaiseOnDeleteAllLocalNotifications();
        }

        #endregion

        #region Dynamic Properties

        public virtual IRegisterNotification[] GetNotifications()
        {
            // Reads through the reflected GetItems; a null method info or a null result gives an
            // empty array.
            var itemsEnumerable = this.GetItemsMethodInfo?.Invoke(Modules.DataCache, new object[0]) as System.Collections.IEnumerable;
            return itemsEnumerable?.Cast<IRegisterNotification>().ToArray() ?? new IRegisterNotification[0];
        }

        public System.Type RegisterNotificationType
        {
            get
            {
                // Found by scanning the loaded assemblies and cached per instance; while nothing
                // matches, the scan repeats on each read.
                return this._registerNotificationType ?? (this._registerNotificationType = Modules.LoadedAssemblies
                .SelectMany(i => i.DefinedTypes)
                .FirstOrDefault(i => i.ImplementedInterfaces.Contains(typeof(IRegisterNotification)))?.AsType());
            }
        }

        public System.Reflection.MethodInfo GetItemsMethodInfo
        {
            get
            {
                // Each of these reflected methods is the first ICache method with the given name,
                // closed over RegisterNotificationType and cached after the first read.
                return this._getitemsMethodInfo ?? (this._getitemsMethodInfo = typeof(ICache).GetTypeInfo().GetAllMethods().FirstOrDefault(i => i.Name == "GetItems").MakeGenericMethod(new[] { this.RegisterNotificationType }));
            }
        }

        public System.Reflection.MethodInfo SaveItemMethodInfo
        {
            get
            {
                return this._SaveItemMethodInfo ?? (this._SaveItemMethodInfo = typeof(ICache).GetTypeInfo().GetAllMethods().FirstOrDefault(i => i.Name == "SaveItem").MakeGenericMethod(new[] { this.RegisterNotificationType }));
            }
        }

        public System.Reflection.MethodInfo DeleteItemsMethodInfo
        {
            get
            {
                return this._DeleteItemsMethodInfo ?? (this._DeleteItemsMethodInfo = typeof(ICache).GetTypeInfo().GetAllMethods().FirstOrDefault(i => i.Name == "DeleteItems").MakeGenericMethod(new[] { this.RegisterNotificationType }));
            }
        }

        public System.Reflection.MethodInfo CastMethodInfo
        {
            get
            {
                return this._castMethodInfo ?? (this._castMethodInfo = typeof(System.Linq.Enumerable).GetTypeInfo().GetAllMethods().FirstOrDefault(i => i.Name == "Cast").MakeGenericMethod(new[] { this.RegisterNotificationType }));
            }
        }
        
        #endregion
    }
}
