/*
 * Stores entities as files: each type gets a folder named by its full type name under the app data
 * folder, and each item one JSON file named by the Base64 of its id. Content is AES encrypted when
 * a key is configured, with the IV written before the ciphertext. One static configuration serves
 * every instance. TryLoad reads it and, with SetAsDatabase, also loads FileBaseDatabase, which
 * puts the database interface over the same files. A save gives an item without an id a new one
 * before writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.DL.Contracts;

namespace Zaldenia.Core.DL
{
    /// <summary>
    /// The file store: a folder per entity type under the app's data folder, a JSON file per item, named by the item's id
    /// and encrypted with the configured EncryptKey. A module: an app lists it, and with SetAsDatabase it also serves as the database.
    /// </summary>
    public class FileBase : IModule, ICache
    {
        /// <summary>
        /// Fallback instance, made on the first AsCache call when no FileBase module is loaded.
        /// </summary>
        private static FileBase _default;

        /// <summary>
        /// Static, so a FileBaseDatabase loaded alongside reads the same attribute. It is null when
        /// no type carries the attribute, which leaves files unencrypted.
        /// </summary>
        public static FileBaseConfigurationAttribute Configuration { get; private set; }

        /// <summary>The loaded store, or one on the default folder when no app loaded it.</summary>
        public static ICache AsCache() => Modules.GetModule<FileBase>() ?? (_default ??= new FileBase());

        protected virtual string Folder => Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, nameof(FileBase));

        Task<bool> IModule.TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver)
        {
            // Uses the first FileBaseConfigurationAttribute found on any type of the loaded
            // assemblies or the core assembly; null assemblies are skipped.
            Configuration = Modules.LoadedAssemblies.Append(coreAssembly).Where(a => a != null).SelectMany(a => a.DefinedTypes)
                                   .Select(t => t.GetCustomAttribute<FileBaseConfigurationAttribute>()).FirstOrDefault(a => a != null);
            // The type check stops FileBaseDatabase, which runs this same method, from loading
            // itself again.
            if (Configuration?.SetAsDatabase == true && this is not FileBaseDatabase)
                return Modules.Load(coreAssembly, typeof(FileBaseDatabase));
            return Task.FromResult(true);
        }

        Task<bool> IModule.TryUnload() => Task.FromResult(true);

        /// <summary>
        /// CreateDirectory makes the folder on each call if it is missing, so reads and counts of a
        /// type never saved see an empty folder instead of failing.
        /// </summary>
        protected string TableFolder<T>() => Directory.CreateDirectory(Path.Combine(Folder, typeof(T).FullName!)).FullName;

        /// <summary>The id of an entity: its Id property, else the shortest read-write property whose name holds "id".</summary>
        protected static PropertyInfo KeyProperty(Type type) =>
            type.GetProperties().Where(p => p.CanRead && p.CanWrite && p.Name.Contains("id", StringComparison.OrdinalIgnoreCase))
                .OrderBy(p => p.Name.Length).ThenBy(p => p.Name).FirstOrDefault();

        /// <summary>
        /// Base64 may contain '/', which is swapped for '_' to keep a valid file name. For example,
        /// id 5 becomes the text "5", Base64 "NQ==", and the file NQ==.json.
        /// </summary>
        private string ItemPath<T>(object id) => Path.Combine(TableFolder<T>(), Convert.ToBase64String(Encoding.UTF8.GetBytes(id.ToString()!)).Replace('/', '_') + ".json");

        private byte[] Protect(byte[] data, bool encrypt)
        {
            // With no key or an empty one, bytes are stored and read as plain JSON.
            if (string.IsNullOrEmpty(Configuration?.EncryptKey))
                return data;
            using var aes = Aes.Create();
            // SHA-256 of the key text gives a 32-byte AES key, so a key of any length works.
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Configuration.EncryptKey));
            if (encrypt)
                return aes.IV.Concat(aes.EncryptCbc(data, aes.IV)).ToArray();
            return aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
        }

        private T Read<T>(string path) => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(Protect(File.ReadAllBytes(path), false)));

        public T GetItem<T>(object id) where T : class, IEntity, new()
        {
            var path = ItemPath<T>(id);
            // A missing file gives null.
            return File.Exists(path) ? Read<T>(path) : null;
        }

        /// <summary>
        /// Reads and decrypts every JSON file in the type's folder.
        /// </summary>
        public IEnumerable<T> GetItems<T>() where T : class, IEntity, new() =>
            Directory.GetFiles(TableFolder<T>(), "*.json").Select(Read<T>).ToArray();

        public void SaveItem<T>(T item) where T : class, IEntity, new() => SaveItem(item, false);

        /// <summary>
        /// Every save overload ends in Save, which writes the file for the item's id or replaces an
        /// existing one.
        /// </summary>
        public void SaveItem<T>(T item, bool forceInsert) where T : class, IEntity, new() => Save(item);

        public void SaveItems<T>(IEnumerable<T> items) where T : IEntity, new() => SaveItems(items, false);

        public void SaveItems<T>(IEnumerable<T> items, bool insertAllItems) where T : IEntity, new() => SaveAll(items);

        protected void SaveAll<T>(IEnumerable<T> items)
        {
            foreach (var item in items)
                Save(item);
        }

        /// <summary>Writes the item; one without an id gets the next number or a new Guid.</summary>
        protected void Save<T>(T item)
        {
            var key = KeyProperty(typeof(T));
            var id = key?.GetValue(item);
            // An id counts as unset when it is null, 0, 0L or Guid.Empty. Int and long keys get
            // one more than the largest stored id: stored 3 and 7 give 8, and an empty folder
            // gives 1. Guid keys get a new Guid, and other key types a new Guid string.
            if (key != null && (id == null || id.Equals(0) || id.Equals(0L) || id.Equals(Guid.Empty)))
            {
                id = key.PropertyType == typeof(int) || key.PropertyType == typeof(long)
                    ? Convert.ChangeType(Directory.GetFiles(TableFolder<T>(), "*.json").Select(Read<T>).Select(i => Convert.ToInt64(key.GetValue(i))).DefaultIfEmpty(0).Max() + 1, key.PropertyType)
                    : key.PropertyType == typeof(Guid) ? Guid.NewGuid() : Guid.NewGuid().ToString();
                // The new id is written back into the item before saving, so the caller's object
                // carries it afterwards.
                key.SetValue(item, id);
            }
            // A type with no id property gets a fresh Guid file name, so each save of such an item
            // adds a new file.
            File.WriteAllBytes(ItemPath<T>(id ?? Guid.NewGuid()), Protect(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(item)), true));
        }

        public void DeleteItem<T>(T item) where T : class, IEntity, new() => Delete(item);

        public void DeleteItems<T>(IEnumerable<T> items) where T : IEntity, new()
        {
            foreach (var item in items)
                Delete(item);
        }

        /// <summary>
        /// Deletes by the item's id and returns 0 when the item has no id or no file, else 1.
        /// </summary>
        protected int Delete<T>(T item) => DeleteId<T>(KeyProperty(typeof(T))?.GetValue(item));

        protected int DeleteId<T>(object id)
        {
            var path = id == null ? null : ItemPath<T>(id);
            if (path == null || !File.Exists(path))
                return 0;
            File.Delete(path);
            return 1;
        }

        /// <summary>
        /// Removes the whole store folder with every type's files; the next TableFolder call
        /// recreates the folder it needs.
        /// </summary>
        public void ClearCache()
        {
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }
    }

    /// <summary>The file store as the app's database, loaded by FileBase when its configuration says SetAsDatabase.</summary>
    public class FileBaseDatabase : FileBase, IDatabase
    {
        /// <summary>
        /// Only a flag: writes between StartTransaction and EndTransaction still go straight to
        /// disk.
        /// </summary>
        public bool IsInTransaction { get; private set; }

        public void CreateTables(Assembly assembly) { }

        /// <summary>
        /// The query text is not applied; all items of the type come back.
        /// </summary>
        public IEnumerable<T> GetItems<T>(string query) where T : class, IEntity, new() => GetItems<T>();

        /// <summary>
        /// Ids with no file are dropped, so the result can be shorter than the id list.
        /// </summary>
        public IEnumerable<T> GetItems<T>(IEnumerable<string> ids) where T : class, IEntity, new() =>
            ids.Select(GetItem<T>).Where(i => i != null).ToArray();

        void IDatabase.SaveItem<T>(T item) => Save(item);

        void IDatabase.SaveItem<T>(T item, bool forceInsert) => Save(item);

        void IDatabase.SaveItems<T>(IEnumerable<T> items) => SaveAll(items);

        void IDatabase.SaveItems<T>(IEnumerable<T> items, bool insertAllItems) => SaveAll(items);

        /// <summary>
        /// Checks for the folder without creating it, unlike TableFolder.
        /// </summary>
        public bool TableExists<T>() => Directory.Exists(Path.Combine(Folder, typeof(T).FullName!));

        public void Vacuum() { }

        public void StartTransaction() => IsInTransaction = true;

        public void EndTransaction() => IsInTransaction = false;

        public int DeleteItem<T>(object id) where T : IEntity, new() => DeleteId<T>(id);

        int IDatabase.DeleteItem<T>(T input) => Delete(input);

        void IDatabase.DeleteItems<T>(IEnumerable<T> items) => DeleteItems(items);

        /// <summary>
        /// Counts files; the call creates the folder if it is missing.
        /// </summary>
        public int CountTable<T>() where T : IEntity, new() => Directory.GetFiles(TableFolder<T>(), "*.json").Length;

        public void RecreateTable<T>() where T : IEntity, new() => ClearTable<T>();

        /// <summary>
        /// Deletes the folder and every item file in it; the next access recreates it empty.
        /// </summary>
        public void ClearTable<T>() where T : IEntity, new() => Directory.Delete(TableFolder<T>(), true);
    }
}
