/*
 * Describes one API query. Its Endpoint and Parameters, together with the result type, form the
 * cache key, and a non-null CacheSettings replaces the type-level settings.
 */
using global::System;
namespace Zaldenia.Core.ApiBase.BL.Contracts
{
    public interface IInput
    {
        string Parameters { get; }

        string Endpoint { get; }

        bool RaiseDataChangedEvent { get; set; }

        CacheSettings CacheSettings { get; set; }

        /// <summary>
        /// QueryCacheService calls this once the query task completes, and only when
        /// RaiseDataChangedEvent is set.
        /// </summary>
        void OnDataChanged<TResult>(TResult result) where TResult : IResponse, new();
    }
}
