/*
 * Sends one or more registered queries as a single GraphQL request and routes each answer back by
 * position. ExecuteQuery first consults the shared query cache, which mutations never use.
 * Otherwise Send builds the document with BuildQuery, posts it, and splits the data object into
 * one response per registration. Failures come back as a faulted response rather than an
 * exception. GetSelection and GetFields walk the [Queryable] properties of IQlEntity result types
 * recursively to form selection sets, adding inline fragments for types marked HasFragments.
 */
using System.Collections;
using System.Reflection;
using GraphQL;
using GraphQL.Client.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zaldenia.Core.ApiBase.Common;
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Core.GraphQl.BL.Contracts;
using Zaldenia.Core.GraphQl.BL.Exceptions;
using Zaldenia.Core.GraphQl.BL.Helpers;
using Zaldenia.Core.GraphQl.Common;
using Zaldenia.Core.GraphQl.SAL.Response;

namespace Zaldenia.Core.GraphQl.SAL
{
    /// <summary>
    /// Sends a batch of queries as one GraphQL document (fields with inline arguments, selection sets from the
    /// [Queryable] properties of the result types), through the module's query cache, and hands each result to its callback.
    /// </summary>
    public class GraphQLClient : IGraphQLClient
    {
        public GraphQLClient(string endpoint) => Endpoint = endpoint;

        public string Endpoint { get; }

        /// <summary>
        /// A new serializer is created on each read, built from the module's current serializer
        /// settings.
        /// </summary>
        private static JsonSerializer Serializer => JsonSerializer.Create(GraphQl.Configuration?.GetSerializerSettings());

        public async Task<T> ExecuteQuery<T, TResult>(GraphQLInput input) where T : BaseResponse, new()
        {
            // Wraps one registration in a query that uses the input's cache settings, then copies
            // the status fields into a new T.
            var response = await ExecuteQuery(Query.Create(input.CacheSettings).Register<TResult>(input));
            var output = new T { Success = response.Success, Message = response.Message, Exception = response.Exception, Source = response.Source };
            // If T has a Result property, it gets the first registration's result; a T without one
            // keeps only the status fields.
            typeof(T).GetProperty("Result")?.SetValue(output, response.Responses.FirstOrDefault()?.result);
            return output;
        }

        public async Task<QueryResponse> ExecuteQuery(Query query)
        {
            // Mutations bypass the cache, so they are always sent.
            var cache = query.IsMutation ? null : GraphQl.QueryCacheService;
            QueryResponse response;
            try
            {
                // A cache hit is awaited as is. On a miss, Add receives the send task and the task
                // it returns is awaited. Without a cache the query is simply sent.
                response = await (cache?.Get<QueryResponse>(query)?.AsTask<QueryResponse>() ?? cache?.Add(query, Send(query)) ?? Send(query));
            }
            catch (Exception e)
            {
                // GraphQlException errors pass through unchanged. Others get their errors parsed
                // from the HTTP response content when there is any, else from the exception
                // message.
                var error = e as GraphQlException ?? new GraphQlException(e.Message, ErrorResponse.GetErrorResponse((e as GraphQLHttpRequestException)?.Content ?? e.Message)?.GetErrors(), query);
                GraphQl.Log($"[{GetType().Name}] {query.QueryName} failed: {error.Message}");
                // The method returns here, so no registration callback runs for a failed query.
                return new QueryResponse { Message = error.Errors?.FirstOrDefault()?.Message ?? error.Message, Exception = error, Source = FetchSource.OnlineFaulted };
            }

            // results read from the file cache come back as JSON; the helper keeps the type to read them with
            foreach (var helper in response.Responses.Where(r => r.result is JToken))
                helper.result = ((JToken)helper.result).ToObject(helper.ResultType, Serializer);
            // Zip pairs registrations with responses by position, so responses must keep the order
            // of query.Queries, which Send builds them in.
            foreach (var (registration, helper) in query.Queries.Zip(response.Responses))
                registration.Callback?.Invoke(helper.result);
            return response;
        }

        protected virtual async Task<QueryResponse> Send(Query query)
        {
            // A new HTTP client is made for each request and disposed when Send returns.
            using var client = new GraphQLHttpClient(Endpoint, new CustomGraphQLWebsocketJsonSerializer());
            // Query-level headers come first and DistinctBy keeps the first of each key, so they
            // win over a registration's header with the same key.
            foreach (var header in query.Headers.Concat(query.Queries.SelectMany(q => q.Input.Headers)).DistinctBy(h => h.Key))
                client.HttpClient.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);

            var request = new GraphQLRequest { Query = BuildQuery(query) };
            GraphQl.Log($"[{GetType().Name}][Query] -> {request.Query}");
            var result = await (query.IsMutation ? client.SendMutationAsync<JObject>(request) : client.SendQueryAsync<JObject>(request));
            // GraphQL errors in an HTTP answer are thrown with the first error's message, and all
            // errors are re-serialized as an errors object for ErrorResponse to parse.
            // ExecuteQuery turns this into a faulted response.
            if (result.Errors?.Any() == true)
                throw new GraphQlException(result.Errors[0].Message, ErrorResponse.GetErrorResponse(JsonConvert.SerializeObject(new { errors = result.Errors }))?.GetErrors(), query);

            // Each registration reads its data under its alias, else under its query name. Query
            // joins name and parameters, e.g. user and "id: 5" give "userid: 5".
            return new QueryResponse
            {
                Success = true,
                Source = FetchSource.Online,
                Responses = query.Queries.Select(q => new QueryResponseHelper
                {
                    Query = q.Input.QueryName + q.Input.Parameters,
                    ResultType = q.ReturnType,
                    result = result.Data?[q.Input.ResultName ?? q.Input.QueryName]
                }).ToList()
            };
        }

        /// <summary>query { name(arguments) { fields } ... }, with "ResultName:" as alias where one is given.</summary>
        protected virtual string BuildQuery(Query query) =>
            (query.IsMutation ? "mutation { " : "query { ") + string.Join(" ", query.Queries.Select(q =>
                (q.Input.ResultName is { } alias ? alias + ": " : "") + q.Input.QueryName
                + (string.IsNullOrEmpty(q.Input.Parameters) ? "" : $"({q.Input.Parameters})")
                + GetSelection(q.ReturnType, q.Input))) + " }";

        /// <summary>
        /// For example, a User entity with queryable Name and Age under camel case gives " { name
        /// age }". With alias me and parameters "id: 5", BuildQuery then yields "query { me:
        /// user(id: 5) { name age } }".
        /// </summary>
        protected virtual string GetSelection(Type type, GraphQLInput input)
        {
            // Arrays and generic enumerables select on their element type, so List<User> gives the
            // same set as User. Non-IQlEntity types give an empty string, which leaves a bare
            // field name.
            if (type.IsArray)
                type = type.GetElementType();
            else if (type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type))
                type = type.GetGenericArguments()[0];
            // DoSkipType lets the input cut out a type, which also leaves its field bare.
            if (!typeof(IQlEntity).IsAssignableFrom(type) || input.DoSkipType?.Invoke(type) == true)
                return string.Empty;

            var fields = GetFields(type, input, BindingFlags.Public | BindingFlags.Instance);
            // With HasFragments, the set adds __typename and, for each subclass in the same
            // assembly, an inline fragment listing only the properties that subclass declares
            // itself.
            if (type.GetCustomAttribute<HasFragmentsAttribute>(false) != null)
                fields = fields.Prepend("__typename").Concat(type.Assembly.DefinedTypes.Where(t => t.IsSubclassOf(type))
                    .Select(t => $"... on {t.Name} {{ {string.Join(" ", GetFields(t, input, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))} }}"));
            return " { " + string.Join(" ", fields) + " }";
        }

        /// <summary>
        /// A property needs [Queryable]. One with GraphQlIgnore is kept only when its ignore type
        /// names the other operation kind, e.g. IgnoreType.Queries keeps it in mutations and drops
        /// it from queries. The mutation flag is read from the input.
        /// </summary>
        private IEnumerable<string> GetFields(Type type, GraphQLInput input, BindingFlags flags) =>
            type.GetProperties(flags)
                .Where(p => p.GetCustomAttribute<QueryableAttribute>() != null
                            && (p.GetCustomAttribute<GraphQlIgnore>() is not { } ignore || ignore.Type == (input.IsMutation ? IgnoreType.Queries : IgnoreType.Mutations)))
                .Select(p => GetFieldName(p) + GetSelection(p.PropertyType, input));

        /// <summary>
        /// An explicit JsonProperty name wins. Otherwise the configured style recases only the
        /// first letter, e.g. UserName becomes userName under camel case; with no configuration the
        /// name stays as is.
        /// </summary>
        private static string GetFieldName(PropertyInfo property) =>
            property.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName ?? (GraphQl.Configuration?.JsonStyle switch
            {
                JsonStyle.CamelCase => char.ToLowerInvariant(property.Name[0]) + property.Name[1..],
                JsonStyle.PascalCase => char.ToUpperInvariant(property.Name[0]) + property.Name[1..],
                _ => property.Name
            });
    }
}
