/*
 * Persists successful query results as JSON files in a cache folder and indexes them in a static
 * dictionary, keyed by cache key and shared by all instances. Initialize must run once before any
 * other member. It scans the folder, deletes expired, unreadable or other-version files and fills
 * the index. Add waits for the query task in a continuation and writes a file only for a
 * successful result; Get reads a file back into a completed CacheEntry marked Offline. Each file
 * name carries the key, expiry ticks and version, so the index can be rebuilt from names alone.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.IO;
using global::System.Linq;
using global::System.Text;
using global::System.Threading.Tasks;
using global::Microsoft.Maui.ApplicationModel;
using global::Microsoft.Maui.Storage;
using global::Zaldenia.Core.ApiBase.BL;
using global::Zaldenia.Core.ApiBase.BL.Contracts;
using global::Zaldenia.Core.ApiBase.Common;
using global::Newtonsoft.Json;
namespace Zaldenia.Core.ApiBase.Services.Implementations;

public class QueryStorageService : BaseApiService, IQueryStorageService
{
    private const string FilePrefix = "QueryCache";
    private const string FolderName = "QueryStorage";

    private string Version { get; set; }

    private void SetVersion()
    {
        try
        {
            Version = $"{AppInfo.Version}.{AppInfo.BuildString}";
        }
        catch (Exception)
        {
            // Used when reading AppInfo throws.
            Version = "0.0.0.1";
        }
    }

    public QueryStorageService()
    {
        SetVersion();
        string folder;
        try
        {
            folder = Path.Combine(FileSystem.CacheDirectory, FolderName);
        }
        catch (Exception)
        {
            // Used when the platform cache directory cannot be read; CreateDirectory returns the
            // folder as is if it already exists.
            folder = Path.Combine("C:/temp", FolderName);
        }
        CacheDir = Directory.CreateDirectory(folder);
    }

    /// <summary>
    /// Static like Files, so one Initialize covers every instance and later calls return at once
    /// without rescanning.
    /// </summary>
    private static bool IsInitialized { get; set; }

    public Task Initialize()
    {
        if (IsInitialized)
            return Task.CompletedTask;
        IsInitialized = true;
        lock (Files)
        {
            Files.Clear();
            // Only files with the prefix are considered. Sorting by latest expiry means the
            // longest-lived file is indexed for a duplicate key, and later duplicates are neither
            // indexed nor deleted.
            foreach (FileEntry file in CacheDir.GetFiles().Where(file => file.Name.StartsWith(FilePrefix)).Select(file => new FileEntry(file)).OrderByDescending(file => file.ExpiresAt))
            {
                // Unreadable files were already deleted by FileEntry and report expired, and
                // Remove skips them because their Key is null. Files with no version part have a
                // null AppVersion and are removed too.
                if (file.IsExpired || file.AppVersion != Version)
                    Remove(file);
                else
                    if (!Files.ContainsKey(file.Key))
                    Files.Add(file.Key, file);
            }
            // Also sets LastCleanedAt, which starts the 5-second throttle.
            Clean();
        }
        return Task.CompletedTask;
    }

    private void CheckInitialization()
    {
        if (!IsInitialized)
            throw new Exception("Run Initialize first");
    }

    /// <summary>
    /// Returns at once; the file is written after the query task finishes, and only if the task did
    /// not fault and the result reports Success.
    /// </summary>
    public Task Add<T>(CacheEntry entry) where T : IResponse, new()
    {
        CheckInitialization();

        // Since Add wants to return a task we use the continuewith method

        entry.AsTask<T>().ContinueWith(t =>
        {
            if (t.IsFaulted || !t.Result.Success)
                return;

            Task.Run(() => DoAdd(entry, t.Result));
        });

        return Task.CompletedTask;
    }

    protected virtual void DoAdd(CacheEntry entry, object result)
    {
        // Each write uses a new file name because the expiry ticks differ, so the old file for the
        // key is deleted first to stop stale files from piling up.
        Task tRemove = Remove(entry.Key);
        string jsonString = JsonConvert.SerializeObject(result, Formatting.Indented);
        byte[] keyBytes = Encoding.UTF8.GetBytes(entry.Key);
        string base64 = Convert.ToBase64String(keyBytes).Replace('/', '-');
        string fileName = $"{FilePrefix}_{base64}_{entry.ExpiresOn.Ticks}_{Version}.Json";
        string fullFilePath = Path.Combine(CacheDir.FullName, fileName);
        // Stored as UTF-16 (Encoding.Unicode); Get decodes with the same encoding.
        byte[] bytes = Encoding.Unicode.GetBytes(jsonString);
        tRemove.Wait();
        File.WriteAllBytes(fullFilePath, bytes);
        FileEntry fileEntry = new(new FileInfo(fullFilePath), bytes);
        lock (Files)
            Files[entry.Key] = fileEntry;
        entry.FromStorage = true;
    }

    public CacheEntry Get<T>(IInput input)
    {
        CheckInitialization();
        var key = GetKey<T>(input);
        return Get<T>(key);
    }

    private FileEntry GetFileEntry(string key)
    {
        FileEntry file = null;
        try
        {
            lock (Files)
                if (Files.ContainsKey(key))
                    file = Files[key];
        }
        catch (Exception)
        {
        }
        return file;
    }

    protected CacheEntry Get<T>(string key)
    {
        CheckInitialization();
        // Clean runs at most every 5 seconds, so a file that expired since the last run can still
        // be returned here.
        Clean();
        FileEntry file = GetFileEntry(key);
        if (file == null)
            return null;

        string response = Encoding.Unicode.GetString(File.ReadAllBytes(file.File.FullName));

        return new()
        {
            Key = key,
            ExpiresOn = file.ExpiresAt,
            Task = Task.FromResult(JsonConvert.DeserializeObject<T>(response)).ContinueWith(task =>
            {
                if (task.Result is IResponse resp)
                {
                    resp.Success = true;
                    resp.Source = FetchSource.Offline;
                }
                return task.Result;
            }),
            FromStorage = true,
            ResultType = typeof(T)
        };
    }

    public Task Remove<T>(IInput input)
    {
        CheckInitialization();
        var key = GetKey<T>(input);
        return Remove(key);
    }

    private Task Remove(string key)
    {
        FileEntry file = GetFileEntry(key);
        Remove(file);
        return Task.CompletedTask;
    }

    private void Remove(FileEntry entry)
    {
        // A null entry (key not indexed) or an unreadable one (null Key) is ignored.
        if (entry == null || entry.Key == null)
            return;
        lock (Files)
            Files.Remove(entry.Key);
        File.Delete(entry.File.FullName);
    }

    public DateTime LastCleanedAt { get; private set; }

    public void Clean()
    {
        CheckInitialization();
        // Throttles cleaning to once per 5 seconds; calls at 0 s, 3 s and 6 s clean only at 0 s
        // and 6 s.
        if (DateTime.Now.Subtract(LastCleanedAt).TotalSeconds < 5)
            return;
        LastCleanedAt = DateTime.Now;
        FileEntry[] files;
        lock (Files)
            files = Files.Select(i => i.Value).Where(i => i.IsExpired).ToArray();
        if (files.Any())
            foreach (FileEntry file in files)
                Remove(file);
    }

    public void Clear()
    {
        CheckInitialization();
        lock (Files)
            foreach (FileEntry file in Files.Select(i => i.Value).ToArray())
                Remove(file);
    }

    public void Clear<T>()
    {
        CheckInitialization();
        string typeName = GetTypeName<T>();
        lock (Files)
            foreach (FileEntry file in Files.Where(i => i.Key.Contains(typeName)).Select(i => i.Value).ToArray())
                Remove(file);
    }

    private DirectoryInfo CacheDir { get; }

    /// <summary>
    /// Static, so it is shared by every instance; Initialize fills it and DoAdd overwrites one key
    /// at a time.
    /// </summary>
    private static Dictionary<string, FileEntry> Files { get; } = new Dictionary<string, FileEntry>();
}
