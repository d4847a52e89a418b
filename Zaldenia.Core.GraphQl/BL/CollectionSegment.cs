/*
 * JSON shapes for offset-style paged results. CollectionSegment<T> carries one page of items, the
 * total count and a CollectionSegmentInfo holding the next-page and previous-page flags. Each
 * property maps to a camelCase JSON field and is marked Queryable.
 */
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL.Contracts;
using Newtonsoft.Json;

namespace Zaldenia.Core.GraphQl.BL
{
    public class CollectionSegment<T> : IQlEntity
        where T : IQlEntity
    {
        [JsonProperty("items")]
        [Queryable]
        public T[] Items { get; set; }

        [JsonProperty("totalCount")]
        [Queryable]
        public Int32 TotalCount { get; set; }

        [JsonProperty("pageInfo")]
        [Queryable]
        public CollectionSegmentInfo PageInfo { get; set; }
    }

    public class CollectionSegmentInfo : IQlEntity
    {
        [JsonProperty("hasNextPage")]
        [Queryable]
        public bool HasNextPage { get; set; }

        [JsonProperty("hasPreviousPage")]
        [Queryable]
        public bool HasPreviousPage { get; set; }
    }
}
