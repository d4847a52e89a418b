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

    public class FilePickerFileType(IDictionary<Microsoft.Maui.Devices.DevicePlatform, IEnumerable<string>> fileTypes)
    {
        public IEnumerable<string> Value => fileTypes.TryGetValue(Microsoft.Maui.Devices.DeviceInfo.Platform, out var types) ? types : [];
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
        public string PickerTitle { get; set; }
    }

    public class FileResult(string fullPath)
    {
        public string FullPath { get; } = fullPath;
        public string FileName => Path.GetFileName(FullPath);
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    /// <summary>Opens the device's document picker for a result; the file the user picks comes back, or null when cancelled.</summary>
    public static class FilePicker
    {
        /// <summary>
        /// PickerTitle is ignored in this stub and the intent is launched as it is, while MAUI on
        /// Android wraps it in a chooser titled with PickerTitle.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var activity = (AndroidX.Activity.ComponentActivity)Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            var picked = new TaskCompletionSource<FileResult>();
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionOpenDocument).AddCategory(Android.Content.Intent.CategoryOpenable)
                .SetType("*/*").PutExtra("android.intent.extra.MIME_TYPES", options?.FileTypes?.Value.ToArray() ?? []);
            activity.RegisterForActivityResult(new AndroidX.Activity.Result.Contract.ActivityResultContracts.StartActivityForResult(), new Picked(picked)).Launch(intent);
            return picked.Task;
        }

        private class Picked(TaskCompletionSource<FileResult> picked) : Java.Lang.Object, AndroidX.Activity.Result.IActivityResultCallback
        {
            public void OnActivityResult(Java.Lang.Object result) =>
                picked.TrySetResult(result is AndroidX.Activity.Result.ActivityResult { ResultCode: (int)Android.App.Result.Ok, Data.Data.Path: { } path } ? new FileResult(path) : null);
        }
    }
}
