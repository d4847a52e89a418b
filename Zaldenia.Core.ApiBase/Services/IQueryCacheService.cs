/*
 * Contract for the in-memory query cache. Add wraps a query task and caches it, Get returns a live
 * entry or falls back to storage, and keepStorage lets Clear leave stored files in place.
 */
using global::Zaldenia.Core.ApiBase.BL.Contracts;
using global::System.Threading.Tasks;
namespace Zaldenia.Core.ApiBase.Services;

public interface IQueryCacheService
{
    BL.CacheEntry Get<T>(IInput input) where T : IResponse, new();

    Task<T> Add<T>(IInput input, Task<T> task) where T : IResponse, new();

    void Remove<T>(IInput input);

    void Clean();

    void Clear(bool keepStorage = false);

    void Clear<T>(bool keepStorage = false);
}
