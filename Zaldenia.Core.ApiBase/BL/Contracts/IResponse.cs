/*
 * Minimal contract for cached results; the cache services set Success and Source, for example
 * marking results loaded from disk as Offline.
 */
using global::Zaldenia.Core.ApiBase.Common;
using global::System;
namespace Zaldenia.Core.ApiBase.BL.Contracts
{
    public interface IResponse
    {
        FetchSource Source { get; set; }

        bool Success { get; set; }
    }
}
