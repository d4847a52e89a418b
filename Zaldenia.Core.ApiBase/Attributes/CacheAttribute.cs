/*
 * Lets a response type set its own cache lifetime and flags. QueryCacheService.GetSettings reads
 * the attribute from the result type and copies it over the default settings through Load.
 */
using global::System;
using global::Zaldenia.Core.ApiBase.BL;
namespace Zaldenia.Core.ApiBase.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class CacheAttribute : Attribute
{
    /// <summary>
    /// Takes whole minutes only. For example, [Cache(0)] gives a zero duration, and
    /// QueryCacheService.Add then skips caching altogether.
    /// </summary>
    public CacheAttribute(int minutes) => CacheDuration = TimeSpan.FromMinutes(minutes);

    public TimeSpan CacheDuration { get; set; } = TimeSpan.FromMinutes(15);

    public bool AllowFileCache { get; set; } = true;

    public bool IsCacheEnabled { get; set; } = true;

    /// <summary>
    /// Writes all three values unconditionally, so the attribute's own defaults of true replace
    /// whatever the builder supplied; the shadow-fetch values are left alone.
    /// </summary>
    internal void Load(CacheSettings settings)
    {
        settings.AllowFileCache = AllowFileCache;
        settings.CacheDuration = CacheDuration;
        settings.IsCacheEnabled = IsCacheEnabled;
    }
}
