/*
 * Holds one cached query: its lookup key, its expiry and the pending or finished task that yields
 * the response. QueryCacheService keeps these in memory, and QueryStorageService builds them from
 * files.
 */
using global::Zaldenia.Core.ApiBase.BL.Contracts;
using global::System;
using global::System.Threading.Tasks;
namespace Zaldenia.Core.ApiBase.BL;

public class CacheEntry
{
    public string Key { get; set; }

    public DateTime ExpiresOn { get; set; }

    public Task Task { get; set; }

    public DateTime CreatedAt { get; } = DateTime.Now;

    public bool FromStorage { get; set; }

    public Type ResultType { get; set; }

    /// <summary>
    /// This is a direct cast, so T must be the type the task was created with (see ResultType), or
    /// it throws InvalidCastException.
    /// </summary>
    public Task<T> AsTask<T>() where T : IResponse, new() => (Task<T>)Task;
}
