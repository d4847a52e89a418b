// Stand-in for GraphQL.Client.Http: posts GraphQL requests as JSON over HTTP and reads the answer with the given serializer.
using System.Net;
using System.Text;
using GraphQL.Client.Abstractions.Websocket;

namespace GraphQL.Client.Http
{
    public class GraphQLHttpClient : IDisposable
    {
        public GraphQLHttpClient(string endPoint, IGraphQLWebsocketJsonSerializer serializer)
        {
            EndPoint = new Uri(endPoint);
            Serializer = serializer;
            HttpClient.DefaultRequestHeaders.Add("Accept", "application/graphql-response+json, application/json");
        }

        public Uri EndPoint { get; }

        public IGraphQLWebsocketJsonSerializer Serializer { get; }

        public HttpClient HttpClient { get; } = new();

        public Task<GraphQLResponse<TResponse>> SendMutationAsync<TResponse>(GraphQLRequest request, CancellationToken cancellationToken = default) =>
            SendQueryAsync<TResponse>(request, cancellationToken);

        /// <summary>Posts the request; a 2xx or 400 answer is read as a GraphQL response, any other status throws.</summary>
        public async Task<GraphQLResponse<TResponse>> SendQueryAsync<TResponse>(GraphQLRequest request, CancellationToken cancellationToken = default)
        {
            using var content = new StringContent(Serializer.SerializeToString(request), Encoding.UTF8, "application/json");
            using var response = await HttpClient.PostAsync(EndPoint, content, cancellationToken);
            if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.BadRequest)
                throw new GraphQLHttpRequestException(response.StatusCode, await response.Content.ReadAsStringAsync(cancellationToken));
            return await Serializer.DeserializeFromUtf8StreamAsync<TResponse>(await response.Content.ReadAsStreamAsync(cancellationToken), cancellationToken);
        }

        public void Dispose() => HttpClient.Dispose();
    }

    /// <summary>
    /// Unlike GraphQL.Client's exception, this one keeps no response headers, only the status code
    /// and body.
    /// </summary>
    public class GraphQLHttpRequestException(HttpStatusCode statusCode, string content)
        : Exception($"The HTTP request failed with status code {statusCode}")
    {
        public HttpStatusCode StatusCode { get; } = statusCode;

        public string Content { get; } = content;
    }
}
