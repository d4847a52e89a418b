/*
 * Contract for the persistent layer behind the query cache. In QueryStorageService every member
 * other than Initialize throws until Initialize has run.
 */
using global::Zaldenia.Core.ApiBase.BL;
using global::Zaldenia.Core.ApiBase.BL.Contracts;
using global::System.Threading.Tasks;
namespace Zaldenia.Core.ApiBase.Services;

public interface IQueryStorageService
{
    Task Initialize();

    CacheEntry Get<T>(IInput input);

    Task Add<T>(CacheEntry entry) where T : IResponse, new();

    Task Remove<T>(IInput input);

    void Clean();

    void Clear();

    void Clear<T>();
}
