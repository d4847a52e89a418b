/*
 * Class-level attribute that bundles client settings (JSON style, log level, error type, caching,
 * enum casing) with factory methods that turn them into services. GetQueryCacheService builds a
 * QueryCacheService whose settings come from a lambda that reads this attribute's properties each
 * time it is invoked, and passes in the storage service from GetQueryStorageService. The protected
 * internal virtual methods are the extension points a subclass overrides to change caching,
 * storage, enum text or JSON serialization.
 */
using Zaldenia.Core.ApiBase.Services;
using Zaldenia.Core.ApiBase.Services.Implementations;
using Zaldenia.Core.GraphQl.Common;
using Zaldenia.Core.GraphQl.Converters;
using Newtonsoft.Json;

namespace Zaldenia.Core.GraphQl.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class GraphQlConfigurationAttribute : Attribute
    {
        public JsonStyle JsonStyle { get; set; }
        public Common.GraphQlLogLevel LogLevel { get; set; }
        public Type? ErrorType { get; set; }
        public bool IsCacheEnabled { get; set; } = true;
        public TimeSpan CacheDuration { get; protected set; } = TimeSpan.FromMinutes(15);
        public bool AllowFileCache { get; set; } = true;
        public Action<string> LogOutput { get; protected set; }
        public QueryBehaviorType QueryBehavior { get; set; }
        public EnumBehaviourType EnumBehaviour { get; set; }
        protected internal virtual IQueryCacheService GetQueryCacheService()
            => new QueryCacheService(() => new ApiBase.BL.CacheSettings
            {
                IsCacheEnabled = IsCacheEnabled,
                AllowFileCache = AllowFileCache,
                CacheDuration = CacheDuration,
            }, GetQueryStorageService());

        protected internal virtual IQueryStorageService GetQueryStorageService()
        {
            // With file caching off, no storage service is created and the cache service receives
            // null for its storage.
            if (!AllowFileCache)
                return null;
            return new QueryStorageService();
        }

        /// <summary>
        /// Example: with Upper, "active" becomes "ACTIVE"; a null value stays null in every mode.
        /// </summary>
        protected internal virtual string? OnEnumValue(string? enumValue)
            => EnumBehaviour switch
            {
                EnumBehaviourType.Upper => enumValue?.ToUpperInvariant(),
                EnumBehaviourType.Lower => enumValue?.ToLowerInvariant(),
                _ => enumValue
            };
        /// <summary>
        /// Each call returns new settings holding a new FragmentConverter, separate from the
        /// instance cached by GetJsonConverters.
        /// </summary>
        protected internal virtual JsonSerializerSettings GetSerializerSettings() =>
            new JsonSerializerSettings
            {
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                Converters = { new FragmentConverter() }
            };

        public FragmentConverter FragmentConverter { get; private set; }

        protected internal virtual IEnumerable<JsonConverter> GetJsonConverters()
        {
            // The converter is created on first enumeration and reused afterwards, so the
            // FragmentConverter property stays null until this method is enumerated.
            yield return FragmentConverter ?? (FragmentConverter = new FragmentConverter());
        }
    }
}
