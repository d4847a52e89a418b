/*
 * JSON shapes for cursor-based paged results. A Connection<T> exposes its items both as edges,
 * each pairing a node with its cursor, and as a plain nodes array, along with a PageInfo.
 * ConnectionObservableCollection builds its list from the edges and takes the last edge's cursor.
 */
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL.Contracts;
using Newtonsoft.Json;

namespace Zaldenia.Core.GraphQl.BL
{
    public class Connection<T> : IQlEntity
        where T : IQlEntity
    {
        [JsonProperty("edges")]
        [Queryable]
        public Edge<T>[] Edges { get; set; }

        [JsonProperty("nodes")]
        [Queryable]
        public T[] Nodes { get; set; }

        [JsonProperty("pageInfo")]
        [Queryable]
        public PageInfo PageInfo { get; set; }
    }

    public class Edge<T> : IQlEntity
        where T : IQlEntity
    {
        [JsonProperty("cursor")]
        [Queryable]
        public string Cursor { get; set; }

        [JsonProperty("node")]
        [Queryable]
        public T Node { get; set; }
    }
}
