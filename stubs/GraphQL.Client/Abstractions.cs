// Stand-in for GraphQL.Client.Abstractions(.Websocket): the serializer contracts and the websocket messages they carry.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GraphQL.Client.Abstractions
{
    public interface IGraphQLJsonSerializer
    {
        string SerializeToString(GraphQLRequest request);

        Task<GraphQLResponse<TResponse>> DeserializeFromUtf8StreamAsync<TResponse>(Stream stream, CancellationToken cancellationToken);
    }
}

namespace GraphQL.Client.Abstractions.Websocket
{
    public interface IGraphQLWebsocketJsonSerializer : IGraphQLJsonSerializer
    {
        byte[] SerializeToBytes(GraphQLWebSocketRequest request);

        Task<WebsocketMessageWrapper> DeserializeToWebsocketResponseWrapperAsync(Stream stream);

        GraphQLWebSocketResponse<TResponse> DeserializeToWebsocketResponse<TResponse>(byte[] bytes);
    }

    /// <summary>A message to the server over the websocket (graphql-ws): id, type and payload.</summary>
    public class GraphQLWebSocketRequest
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("payload")]
        public object Payload { get; set; }
    }

    public class GraphQLWebSocketResponse<TPayload>
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("payload")]
        public TPayload Payload { get; set; }
    }

    /// <summary>A websocket message read before its payload type is known.</summary>
    public class WebsocketMessageWrapper : GraphQLWebSocketResponse<JToken>;
}
