/*
 * Cursor-pagination metadata mapped from the GraphQL pageInfo object. It holds flags for whether
 * pages exist before and after the current one, plus the start and end cursors.
 */
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL.Contracts;
using Newtonsoft.Json;

namespace Zaldenia.Core.GraphQl.BL
{
    public class PageInfo : IQlEntity
    {
        [JsonProperty("hasPreviousPage")]
        [Queryable]
        public bool HasPreviousPage { get; set; }

        [JsonProperty("hasNextPage")]
        [Queryable]
        public Boolean HasNextPage { get; set; }

        [JsonProperty("startCursor")]
        [Queryable]
        public string StartCursor { get; set; }

        [JsonProperty("endCursor")]
        [Queryable]
        public string EndCursor { get; set; }
    }
}
