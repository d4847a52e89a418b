using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Common.Contracts;
using Zaldenia.Core.DL;
using System.Diagnostics.Contracts;
using Microsoft.Maui.Devices;
using System;
using System.Linq;
using System.Reflection;

namespace Zaldenia.Core.Common
{
    /// <summary>
    /// Cms Syncing enabled class's require there be an Update !!Type!! of class defined in the application.  The update type utils provide access to those types
    /// The Update type class has to be defined following the Cms specification within the full application domain
    /// For performance reason's after checking for the specification type one time we set the value.  If this method was not used the method would 
    /// have to use reflection every time and depending, could call quite often.
    /// </summary>
    public static class CmsUtils
    {
        /// <summary>
        /// Cache for the reflection lookups below. A type supplied by the database module is
        /// returned before this cache is read and is never stored in it.
        /// </summary>
        static Type UpdateTableType;
        static Type UpdateDeviceTableType;
        static Type AuthResponseType;

        /// <summary>
        /// Gets the redefined table name by attribute for the given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static string GetRedefinedTableNameByAttribute<T>()
        {
            return GetRedefinedTableNameByAttribute(typeof(T));
        }

        /// <summary>
        /// Gets rdefined table name by attribute {Table Name}
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetRedefinedTableNameByAttribute(Type type)
        {
            try
            {
                // Inherited attributes count, and only the first SyncableAttribute is used. Any
                // reflection error is swallowed, so the method falls back to the type name.
                var attrib = type.GetTypeInfo().GetCustomAttributes(typeof(SyncableAttribute), true).FirstOrDefault() as SyncableAttribute;
                if (!string.IsNullOrWhiteSpace(attrib?.TableName))
                {
                    return attrib.TableName.ToLower();
                }
            }
            catch { }

            // The name is lowercased either way. For example, a class Building with no TableName
            // maps to "building".
            return type.Name.ToLower();
        }

        /// <summary>
        /// Finds the update type in the application
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static Type GetUpdateTableType(IDataProvider provider)
        {
            var module = Modules.GetModule<IDatabaseModule>();

            // A type declared by the database module takes priority and skips the reflection scan.
            if (module != null && module.UpdateEntityType != null)
            {
                return module.UpdateEntityType;
            }

            Console.WriteLine("Warning => Fetching update type by reflection");

            // SingleOrDefault throws if more than one type implements IUpdateEntity. When none
            // does, null is stored, so the scan runs again on every call. Null assemblies are
            // skipped.
            return UpdateTableType ?? (UpdateTableType = provider.Assemblies.SelectMany(i => i?.DefinedTypes ?? Array.Empty<System.Reflection.TypeInfo>())
                .Where(i => i.GetInterfaces().Any(inter => inter == typeof(IUpdateEntity)))
                .SingleOrDefault());
        }

        /// <summary>
        /// Finds the update device type in the application
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static Type GetUpdateDeviceTableType(IDataProvider provider)
        {
            var module = Modules.GetModule<IDatabaseModule>();

            if (module != null && module.UpdateDeviceEntityType != null)
            {
                return module.UpdateDeviceEntityType;
            }

            Console.WriteLine("Warning => Fetching update type by reflection");

            // Same rules as the update type: more than one IUpdateDeviceEntity throws, and none
            // gives null and a rescan on every call.
            return UpdateDeviceTableType ?? (UpdateDeviceTableType = provider.Assemblies.SelectMany(i => i?.DefinedTypes ?? Array.Empty<System.Reflection.TypeInfo>())
                .Where(i => i.GetInterfaces().Any(inter => inter == typeof(IUpdateDeviceEntity)))
                .SingleOrDefault());
        }

        public static Type GetAuthResponseType(IDataProvider provider)
        {
            // With a database module registered, only that module's assembly is searched. The
            // first result is cached whichever assembly set produced it.
            var assemblies = Modules.GetModule<IDatabaseModule>() is { } module ? new[] { module.GetType().Assembly } : provider.Assemblies;

            return AuthResponseType ?? (AuthResponseType = assemblies
                .SelectMany(i => i?.DefinedTypes ?? Array.Empty<System.Reflection.TypeInfo>())
                .Where(i => i.GetInterfaces().Any(inter => inter == typeof(IAuthenticateResponse)))
                .SingleOrDefault());
        }

        /// <summary>
        /// Any platform other than Android or iOS gives null.
        /// </summary>
        public static string GetPlatform()
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                return "android";
            }
            else if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                return "ios";
            }
            return null;
        }
    }
}
