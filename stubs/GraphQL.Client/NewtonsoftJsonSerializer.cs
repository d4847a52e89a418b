// Stand-in for GraphQL.Client.Serializer.Newtonsoft: reads and writes GraphQL messages with the given Newtonsoft settings.
using System.Text;
using GraphQL.Client.Abstractions.Websocket;
using Newtonsoft.Json;

namespace GraphQL.Client.Serializer.Newtonsoft
{
    /// <summary>
    /// Uses the settings exactly as given; the library's serializer inserts its own converter into
    /// them on construction, which this stub does not.
    /// </summary>
    public class NewtonsoftJsonSerializer(JsonSerializerSettings jsonSerializerSettings) : IGraphQLWebsocketJsonSerializer
    {
        public JsonSerializerSettings JsonSerializerSettings { get; } = jsonSerializerSettings;

        public string SerializeToString(GraphQLRequest request) => JsonConvert.SerializeObject(request, JsonSerializerSettings);

        public byte[] SerializeToBytes(GraphQLWebSocketRequest request) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request, JsonSerializerSettings));

        public Task<GraphQLResponse<TResponse>> DeserializeFromUtf8StreamAsync<TResponse>(Stream stream, CancellationToken cancellationToken) =>
            Task.FromResult(Read<GraphQLResponse<TResponse>>(stream));

        public Task<WebsocketMessageWrapper> DeserializeToWebsocketResponseWrapperAsync(Stream stream) => Task.FromResult(Read<WebsocketMessageWrapper>(stream));

        public GraphQLWebSocketResponse<TResponse> DeserializeToWebsocketResponse<TResponse>(byte[] bytes) => Read<GraphQLWebSocketResponse<TResponse>>(new MemoryStream(bytes));

        private T Read<T>(Stream stream)
        {
            using var reader = new JsonTextReader(new StreamReader(stream, Encoding.UTF8));
            return JsonSerializer.Create(JsonSerializerSettings).Deserialize<T>(reader);
        }
    }
}
