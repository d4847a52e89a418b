/*
 * Names where a response came from; the last three members are aliases, so Local equals Offline
 * and compares equal to it.
 */
namespace Zaldenia.Core.ApiBase.Common
{
    public enum FetchSource
    {
        Offline = 0,
        OfflineNoInternet = 10,
        OnlineFaulted = 20,
        /// <summary>
        /// QueryCacheService sets this when the fresh result serializes to the same JSON as the
        /// stored copy.
        /// </summary>
        OnlineNotChanged = 30,
        Online = 40,
        Local = Offline,
        NetworkException = OfflineNoInternet,
        OnlineQueryFailed = OnlineFaulted,
    }
}
