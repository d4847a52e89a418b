// Stand-in for GraphQL.Primitives (GraphQL.Client): a request, a response and its errors, as they travel as JSON.
using Newtonsoft.Json;

namespace GraphQL
{
    /// <summary>
    /// Unlike GraphQL.Primitives, this request carries no operation name or extensions.
    /// </summary>
    public class GraphQLRequest
    {
        [JsonProperty("query")]
        public string Query { get; set; }

        [JsonProperty("variables", NullValueHandling = NullValueHandling.Ignore)]
        public object Variables { get; set; }
    }

    public class GraphQLResponse<T>
    {
        [JsonProperty("data")]
        public T Data { get; set; }

        [JsonProperty("errors", NullValueHandling = NullValueHandling.Ignore)]
        public GraphQLError[] Errors { get; set; }
    }

    public class GraphQLError
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("extensions", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, object> Extensions { get; set; }
    }
}
