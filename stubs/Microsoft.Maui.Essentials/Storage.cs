// Stand-in for Microsoft.Maui.Storage (Essentials): preferences kept in memory, app folders under the temp folder.
using System.Collections.Concurrent;

namespace Microsoft.Maui.Storage
{
    public interface IPreferences
    {
        bool ContainsKey(string key, string sharedName = null);
        void Remove(string key, string sharedName = null);
        void Clear(string sharedName = null);
        void Set<T>(string key, T value, string sharedName = null);
        T Get<T>(string key, T defaultValue, string sharedName = null);
    }

    public static class Preferences
    {
        private sealed class MemoryPreferences : IPreferences
        {
            private readonly ConcurrentDictionary<(string, string), object> _values = new();

            public bool ContainsKey(string key, string sharedName = null) => _values.ContainsKey((sharedName, key));
            public void Remove(string key, string sharedName = null) => _values.TryRemove((sharedName, key), out _);
            public void Clear(string sharedName = null)
            {
                foreach (var key in _values.Keys.Where(k => k.Item1 == sharedName))
                    _values.TryRemove(key, out _);
            }
            public void Set<T>(string key, T value, string sharedName = null) => _values[(sharedName, key)] = value;
            public T Get<T>(string key, T defaultValue, string sharedName = null) =>
                _values.TryGetValue((sharedName, key), out var value) && value is T typed ? typed : defaultValue;
        }

        public static IPreferences Default { get; } = new MemoryPreferences();

        public static T Get<T>(string key, T defaultValue) => Default.Get(key, defaultValue);
        public static void Set<T>(string key, T value) => Default.Set(key, value);
    }

    public static class FileSystem
    {
        private static string Folder(string name) => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zaldenia-device", name)).FullName;

        public static string CacheDirectory => Folder("cache");
        public static string AppDataDirectory => Folder("files");
    }
}
