/*
 * Holds cache options for one query. The builder constructor starts from the property initializers
 * and then copies every value from the settings the builder returns. CacheAttribute.Load may later
 * override three of them.
 */
using global::System;
namespace Zaldenia.Core.ApiBase.BL;

public class CacheSettings
{
    public CacheSettings()
    {
    }

    /// <summary>
    /// If the builder is null or returns null, the initializer values stay: 15 minutes, file cache
    /// on, cache on and shadow fetch off.
    /// </summary>
    public CacheSettings(Func<CacheSettings> defaultConfigBuilder)
    {
        CacheSettings defaultConfig = defaultConfigBuilder?.Invoke();
        // The null-conditional access yields a nullable value, so ?? falls back to the current
        // value only when there is no default config.
        CacheDuration = defaultConfig?.CacheDuration ?? CacheDuration;
        AllowFileCache = defaultConfig?.AllowFileCache ?? AllowFileCache;
        IsCacheEnabled = defaultConfig?.IsCacheEnabled ?? IsCacheEnabled;
        ShadowFetchEnabled = defaultConfig?.ShadowFetchEnabled ?? ShadowFetchEnabled;
        ShadowFetchOnlineFirst = defaultConfig?.ShadowFetchOnlineFirst ?? ShadowFetchOnlineFirst;
    }

    public TimeSpan CacheDuration { get; set; } = TimeSpan.FromMinutes(15);

    public bool AllowFileCache { get; set; } = true;

    public bool IsCacheEnabled { get; set; } = true;

    public bool ShadowFetchEnabled { get; set; } = false;

    public bool ShadowFetchOnlineFirst { get; set; } = false;
}
