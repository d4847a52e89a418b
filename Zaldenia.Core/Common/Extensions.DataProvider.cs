using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Common;
using Zaldenia.Core.DL;
using Zaldenia.Core.DL.Contracts;
using System;
using System.Linq;

namespace Zaldenia.Core.Common
{
    public static partial class Extensions
    {
        /// <summary>
        /// Gets the available data types within the application
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        /// As this gets called quite often we're going to make it an extension
        /// so the calling format "app.GetDataTypes()" looks infinitly better 
        /// even though the method will go unused at times
        public static System.Reflection.TypeInfo[] GetDataTypes(this IDataProvider provider)
        {
            // Rescans every assembly on each call. Only classes carrying SyncableAttribute,
            // directly or inherited, are returned.
            return provider.Assemblies.SelectMany(i => i?.DefinedTypes ?? Array.Empty<System.Reflection.TypeInfo>())
                   .Where(x => x.IsClass && x.GetCustomAttributes(typeof(SyncableAttribute), true).Any()).ToArray();
        }

        /// <summary>
        /// Gets lists of items by type from the original framework
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<T> GetItemsByType<T>(this IDataProvider provider, Type type)
        {
            // ICache.GetItems is generic, so it is closed over the runtime type by reflection.
            // Cast<T> throws if an item is not a T.
            return (typeof(ICache).GetMethod("GetItems").MakeGenericMethod(type).Invoke(Modules.DataCache, Array.Empty<object>()) as System.Collections.IEnumerable).Cast<T>();
        }

        /// <summary>
        /// Creates a new update device entity for the specified table
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static IUpdateDeviceEntity CreateNewUpdateDeviceEntity(this IDataProvider provider, string table)
        {
            // The update device type needs a public parameterless constructor, and CreateInstance
            // throws if no type was found.
            var result = ((IUpdateDeviceEntity)Activator.CreateInstance(CmsUtils.GetUpdateDeviceTableType(provider)));
            result.Table = table;
            // DateTime.MinValue is earlier than any real edit date.
            result.EditDate = DateTime.MinValue;
            return result;
        }

        /// <summary>
        /// Gets an update for a specified UpdateDeviceEntity table
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="table"></param>
        /// <returns></returns>
        public static IUpdateDeviceEntity GetUpdateDevice(this IDataProvider provider, string table)
        {
            // SELECT * FROM UpdateDeviceEntity where table = "building" LIMIT 1
            var existTable = CmsUtils.GetUpdateDeviceTableType(provider);
            // Tables are compared after lowercasing both names. Only the first match is used.
            var result = provider.GetItemsByType<IUpdateDeviceEntity>(existTable).Where(i => i.Table.ToLower() == table.ToLower()).FirstOrDefault();

            // A row whose id is zero causes the table to be rebuilt. The caller then gets null, as
            // if no row existed.
            if (FixUpdateTable(result, existTable))
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// In case there has been any issues with the table being incomplete, we want the app to try
        /// to fix the table on it's own so it heals it's self as much as possible
        /// </summary>
        /// <param name="result"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        static bool FixUpdateTable(IUpdateDeviceEntity result, Type type)
        {
            if (result == null)
            {
                // No row means no repair, so this returns false.
                return default;
            }

            // Takes the first int property whose name contains "id" in any case.
            var idField = type.GetProperties().FirstOrDefault(q => q.Name.ToLower().Contains("id") && q.PropertyType == typeof(int));
            if (idField != null && (int)idField.GetValue(result) == 0)
            {
                // RecreateTable is looked up by name on the runtime database type. If it is
                // absent, nothing is rebuilt but true is still returned.
                var method = Modules.Database.GetType().GetMethods().FirstOrDefault(q => q.Name == "RecreateTable")?.MakeGenericMethod(type);
                method?.Invoke(Modules.Database, null);
                return true;
            }
            return false;
        }
    }
}
