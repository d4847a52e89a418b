/*
 * Caches query tasks in memory, whether pending or finished, and can persist them through an
 * optional IQueryStorageService. Add picks settings from the input, else from the result type's
 * CacheAttribute over the default builder. It then replaces any entry under the same key, stores
 * the task and, if allowed, hands it to storage in the background. Get returns the newest live
 * in-memory entry, and otherwise loads one from storage into the list. CacheEntries is shared by
 * all callers and is only touched inside a lock on itself.
 */
using global::System.Linq;
using global::Zaldenia.Core.ApiBase.Attributes;
using global::Zaldenia.Core.ApiBase.BL;
using global::Zaldenia.Core.ApiBase.BL.Contracts;
using global::Zaldenia.Core.ApiBase.Common;
using global::System;
using global::System.Collections.Generic;
using global::System.Reflection;
using global::System.Threading.Tasks;
using global::Newtonsoft.Json;
namespace Zaldenia.Core.ApiBase.Services.Implementations;

public class QueryCacheService : BaseApiService, IQueryCacheService
{
    public QueryCacheService(Func<CacheSettings> defaultConfigBuilder, IQueryStorageService queryStorageService)
    {
        QueryStorageService = queryStorageService;
        DefaultConfigBuilder = defaultConfigBuilder;
    }

    private IQueryStorageService QueryStorageService { get; }
    private Func<CacheSettings> DefaultConfigBuilder { get; }

    private List<CacheEntry> CacheEntries { get; } = new();

    /// <summary>
    /// Rebuilt on every call: builder defaults come first, then the result type's CacheAttribute
    /// overrides the duration and both flags.
    /// </summary>
    protected virtual CacheSettings GetSettings<TResult>()
    {
        CacheSettings settings = new(DefaultConfigBuilder);

        CacheAttribute attribute = typeof(TResult).GetCustomAttribute<CacheAttribute>();
        attribute?.Load(settings);
        return settings;
    }

    protected virtual void AddToStorage<TResult>(CacheEntry entry) where TResult : IResponse, new()
    {
        if (QueryStorageService == null)
            return;
        // Fire-and-forget: the storage write is not awaited, so Add goes on without waiting for
        // it.
        _ = Task.Run(() => QueryStorageService.Add<TResult>(entry));
    }

    protected virtual CacheEntry FetchFromStorage<TResult>(IInput input)
    {
        // Entries loaded from storage join the memory list, so later Gets find them without
        // reading the file again.
        CacheEntry entry = QueryStorageService?.Get<TResult>(input);
        if (entry != null)
            lock (CacheEntries)
                CacheEntries.Add(entry);
        return entry;
    }

    public virtual async Task<TResult> Add<TResult>(IInput input, Task<TResult> task) where TResult : IResponse, new()
    {
        Clean();
        TResult oldData = default;
        if (input.RaiseDataChangedEvent)
        {
            // With no input settings this defaults to true rather than using GetSettings. The old
            // copy must be read here because Remove below deletes the stored file.
            if (input.CacheSettings?.AllowFileCache ?? true)
            {
                // If there is no stored copy, oldData stays default and OnDataChanged skips the
                // comparison.
                oldData = await (FetchFromStorage<TResult>(input)?.AsTask<TResult>() ?? Task.FromResult<TResult>(default));
            }
        }

        CacheSettings config = input.CacheSettings ?? GetSettings<TResult>();
        // When caching is disabled or the duration is zero, the result is returned without being
        // cached and OnDataChanged is never raised.
        if (!config.IsCacheEnabled || config.CacheDuration.TotalSeconds == 0)
            return await task;

        // Also purges expired and faulted entries, and deletes the stored file when file cache is
        // allowed, so the new entry replaces any earlier one for the key.
        Remove<TResult>(input);

        // The expiry is fixed at insertion. With the default 15 minutes, a task added at 10:00
        // expires at 10:15 whether or not it has finished.
        CacheEntry entry = new()
        {
            Key = GetKey<TResult>(input),
            ExpiresOn = DateTime.Now.Add(config.CacheDuration),
            Task = task,
            ResultType = typeof(TResult)
        };

        // The entry is stored before the task completes, so concurrent Gets for the key share the
        // in-flight task instead of starting a new query.
        lock (CacheEntries)
            CacheEntries.Add(entry);

        if (config.AllowFileCache)
            AddToStorage<TResult>(entry);

        OnDataChanged(input, task, oldData);

        // Exceptions from the task surface here; the faulted entry stays in the list until the
        // next Clean or Remove.
        return await task;
    }

    /// <summary>
    /// Runs as a continuation, so the event fires only after the query task has completed.
    /// </summary>
    protected virtual void OnDataChanged<TResult>(IInput input, Task<TResult> task, TResult oldData) where TResult : IResponse, new()
    {
        if (input.RaiseDataChangedEvent)
            task.ContinueWith(t =>
            {
                // Success and Source are copied onto the old data before both are serialized, so
                // only payload differences decide between Online and OnlineNotChanged.
                if (oldData != null && t.Result != null)
                {
                    oldData.Success = t.Result.Success;
                    oldData.Source = t.Result.Source;
                    var oldString = JsonConvert.SerializeObject(oldData);
                    var resultString = JsonConvert.SerializeObject(t.Result);
                    if (t.Result is IResponse res)
                        res.Source = oldString != resultString ? FetchSource.Online : FetchSource.OnlineNotChanged;
                }
                // Fires even without old data; in that case Source keeps whatever the query set.
                input.OnDataChanged(t.Result);
            });
    }

    public virtual CacheEntry Get<TResult>(IInput input) where TResult : IResponse, new()
    {
        Clean();
        CacheEntry entry = null;
        var key = GetKey<TResult>(input);
        lock (CacheEntries)
            entry = CacheEntries.OrderByDescending(i => i.ExpiresOn).FirstOrDefault(e => e.Key == key && e.Task is { IsFaulted: false });
        // Storage is consulted only on a memory miss, with AllowFileCache taken from the input's
        // settings or else the type's settings.
        if (entry == null && (input.CacheSettings ?? GetSettings<TResult>()).AllowFileCache)
            entry = FetchFromStorage<TResult>(input);
        return entry;
    }

    public void Remove<T>(IInput input)
    {
        var key = GetKey<T>(input);
        lock (CacheEntries)
            CacheEntries.RemoveAll(entry => entry.Key == key || entry.ExpiresOn <= DateTime.Now || entry.Task.IsFaulted);
        if ((input.CacheSettings ?? GetSettings<T>()).AllowFileCache)
            QueryStorageService?.Remove<T>(input);
    }

    public void Clean()
    {
        lock (CacheEntries)
            CacheEntries.RemoveAll(entry => entry.ExpiresOn <= DateTime.Now || entry.Task.IsFaulted);
    }

    public void Clear(bool keepStorage = false)
    {
        lock (CacheEntries)
            CacheEntries.Clear();
        // With keepStorage set, only memory is emptied and the files stay for later Gets.
        if (!keepStorage)
            QueryStorageService?.Clear();
    }

    public void Clear<T>(bool keepStorage = false)
    {
        lock (CacheEntries)
            CacheEntries.RemoveAll(entry => entry.ExpiresOn <= DateTime.Now || entry.Task.IsFaulted || entry.Key.Contains(GetTypeName<T>()));
        if (!keepStorage)
            QueryStorageService?.Clear<T>();
    }
}
