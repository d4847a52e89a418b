/*
 * Exercises the GraphQl client module against an in-process endpoint. Each test starts the app
 * with the GraphQl module and points a GraphQLClient at a local server. That server records every
 * query text and lets the test's answer function pick a JSON reply from it. The tests compare the
 * generated queries with the Queryable properties of the small entity types below, and check how
 * batches, paging, fragments, errors and unknown enum values are read back. They also check that
 * the module caches repeated queries.
 */
using GraphQL;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Zaldenia.Core.ApiBase.Services.Implementations;
using Zaldenia.Core.GraphQl;
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Core.GraphQl.BL.Contracts;
using Zaldenia.Core.GraphQl.BL.Exceptions;
using Zaldenia.Core.GraphQl.BL.Helpers;
using Zaldenia.Core.GraphQl.Common;
using Zaldenia.Core.GraphQl.SAL;
using Zaldenia.Core.GraphQl.SAL.Response;

namespace Zaldenia.Tests.Api;

/// <summary>
/// The expected query strings use camel-case field names such as name and kind, which matches this
/// JsonStyle.
/// </summary>
[GraphQlConfiguration(JsonStyle = JsonStyle.CamelCase)]
public class GraphQlSettings;

/// <summary>
/// Member order matters to the tolerant-enum test: the number 1 is expected to read as Road, and
/// unrecognized text as Unknown.
/// </summary>
[JsonConverter(typeof(TolerantEnumConverter))]
public enum RideKind { Unknown, Road, Gravel }

/// <summary>
/// As RideFields shows, queries for Ride are expected to include __typename and an inline fragment
/// for the RoadRide subclass.
/// </summary>
[HasFragments]
public class Ride : IQlEntity
{
    [Queryable, JsonProperty("id")] public string Id { get; set; }
    [Queryable] public string Name { get; set; }
    [Queryable] public RideKind Kind { get; set; }
}

public class RoadRide : Ride
{
    [Queryable] public int Distance { get; set; }
}

public class Member : IQlEntity
{
    [Queryable] public string Name { get; set; }
}

public class GraphQlTests
{
    /// <summary>
    /// This is the selection expected for any Ride: __typename to choose the subclass, the base
    /// fields, and then RoadRide's extra field in an inline fragment.
    /// </summary>
    private const string RideFields = "{ __typename id name kind ... on RoadRide { distance } }";

    private List<string> Queries { get; } = [];

    /// <summary>Starts the app with the GraphQl module, as an app loads it, and a GraphQL endpoint that answers each query.</summary>
    private async Task<(ApiServer, GraphQLClient)> Start(Func<string, IResult> answer)
    {
        await TestSetup.Start(typeof(GraphQl));
        var server = await ApiServer.Start(app => app.MapPost("/graphql", async (HttpRequest request) =>
        {
            var query = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync())["query"]!.ToString();
            // Requests may be handled concurrently, so additions to the shared list are locked.
            lock (Queries)
                Queries.Add(query);
            return answer(query);
        }));
        // Url already ends with a slash, so this matches the mapped POST route.
        return (server, new GraphQLClient(server.Url + "graphql"));
    }

    private static IResult Json(string json) => Results.Content(json, "application/json");

    [Fact]
    public async Task A_batch_is_sent_as_one_request_and_each_result_reaches_its_callback()
    {
        var (server, client) = await Start(_ => Json("""{"data":{"ride":{"__typename":"Ride","id":"7","name":"Brevet","kind":"Road"},"me":{"name":"Anna"}}}"""));
        await using var _ = server;
        Ride ride = null;
        Member member = null;

        var response = await Query.Create()
            .Register("ride", "id: 7").WithCallBack<Ride>(r => ride = r)
            .Register("me").WithCallBack<Member>(m => member = m)
            .Execute(client);

        // Assert.Single proves that the two registrations went out as one HTTP request containing
        // both fields.
        Assert.Equal($"query {{ ride(id: 7) {RideFields} me {{ name }} }}", Assert.Single(Queries));
        Assert.Equal(("7", "Brevet", RideKind.Road, "Anna"), (ride.Id, ride.Name, ride.Kind, member.Name));
        // Reading the result by name gives the same instance the callback received.
        Assert.Same(ride, response.GetResponse<Ride>("ride"));
    }

    [Fact]
    public async Task Offset_and_cursor_pages_are_read_and_a_connection_loads_more()
    {
        // The reply depends on the query. clubRides gets an offset page. A feed query after "c2"
        // gets the last page, and one after "c3" gets an empty page. Any other feed query gets the
        // first page of two edges.
        var (server, client) = await Start(query => Json(query.Contains("clubRides")
            ? """{"data":{"clubRides":{"items":[{"id":"1"},{"id":"2"}],"totalCount":5,"pageInfo":{"hasNextPage":true,"hasPreviousPage":false}}}}"""
            : query.Contains("\"c2\"") ? """{"data":{"feed":{"edges":[{"cursor":"c3","node":{"id":"3"}}],"pageInfo":{"hasNextPage":false}}}}"""
            : query.Contains("\"c3\"") ? """{"data":{"feed":{"edges":[],"pageInfo":{"hasNextPage":false}}}}"""
            : """{"data":{"feed":{"edges":[{"cursor":"c1","node":{"id":"1"}},{"cursor":"c2","node":{"id":"2"}}],"pageInfo":{"hasNextPage":true}}}}"""));
        await using var _ = server;

        var page = await client.ExecuteQuery<Response<CollectionSegment<Ride>>, CollectionSegment<Ride>>(new GraphQLInput { QueryName = "clubRides", Parameters = "skip: 0, take: 2" });
        Assert.Equal(["1", "2"], page.Result.Items.Select(r => r.Id));
        Assert.Equal((5, true), (page.Result.TotalCount, page.Result.PageInfo.HasNextPage));
        Assert.StartsWith("query { clubRides(skip: 0, take: 2) { items " + RideFields + " totalCount pageInfo { hasNextPage hasPreviousPage } }", Queries[0]);

        // Fetches one feed page and wraps it in a collection whose load-more function is Feed
        // itself, so each LoadMore calls Feed again with a cursor.
        async Task<ConnectionObservableCollection<Ride>> Feed(string after)
        {
            Connection<Ride> connection = null;
            await Query.Create().Register("feed", after == null ? "first: 2" : $"first: 2, after: \"{after}\"")
                .WithCallBack<Connection<Ride>>(c => connection = c).Execute(client);
            return new ConnectionObservableCollection<Ride>(connection, Feed);
        }
        var feed = await Feed(null);
        // The first page holds ids 1 and 2, ends at cursor c2 and has a next page, so LoadMore
        // fetches after c2, appends id 3 and returns true. That page reports no next page, so the
        // second LoadMore returns false.
        Assert.True(await feed.LoadMore());
        Assert.False(await feed.LoadMore());
        Assert.Equal(["1", "2", "3"], feed.Select(r => r.Id));
    }

    [Fact]
    public async Task Fragment_types_come_back_as_the_named_subclass_and_serialize_again()
    {
        // The list covers a RoadRide, a plain Ride and a null element.
        var (server, client) = await Start(_ => Json("""{"data":{"fragmentRides":[{"__typename":"RoadRide","id":"1","distance":120},{"__typename":"Ride","id":"2"},null]}}"""));
        await using var _ = server;

        var rides = (await Query.Create().Register<Ride[]>("fragmentRides").Execute(client)).GetResponse<Ride[]>();

        Assert.Equal(120, Assert.IsType<RoadRide>(rides[0]).Distance);
        Assert.IsType<Ride>(rides[1]);
        Assert.Null(rides[2]);
        // Serializes the rides again with the websocket serializer. The subclass field is expected
        // under its C# name Distance, while Id keeps its JsonProperty name.
        var json = new CustomGraphQLWebsocketJsonSerializer().SerializeToString(new GraphQLRequest { Query = "mutation { saveRides }", Variables = new { ride = rides[1], rides } });
        Assert.Contains("\"Distance\":120", json);
        Assert.Contains("{\"ride\":{\"id\":\"2\"", json);
    }

    [Fact]
    public async Task Server_errors_become_the_error_response()
    {
        // forbiddenRide gets a GraphQL error body with status 200; every other query gets an HTML
        // page with status 503.
        var (server, client) = await Start(query => query.Contains("forbiddenRide")
            ? Json("""{"errors":[{"message":"Not a member of this club","extensions":{"code":"AUTH_NOT_AUTHORIZED"}}]}""")
            : Results.Content("<html>down</html>", "text/html", statusCode: 503));
        await using var _ = server;

        var denied = await Query.Create().Register<Ride>("forbiddenRide").Execute(client);
        var down = await Query.Create().Register<Ride>("unavailableRide").Execute(client);

        Assert.False(denied.Success);
        // The body's errors come back on an unsuccessful response as a GraphQlException; they are
        // not thrown.
        var error = Assert.IsType<DefaultError>(Assert.Single(Assert.IsType<GraphQlException>(denied.Exception).Errors));
        Assert.Equal(("Not a member of this club", "AUTH_NOT_AUTHORIZED"), (error.Message, error.Extensions["code"].ToString()));
        Assert.Equal("Service down or unavailable", down.Message);
    }

    [Fact]
    public async Task Unknown_enum_values_are_read_tolerantly()
    {
        // The three cases are unknown text, lower-case text and a number.
        var (server, client) = await Start(_ => Json("""{"data":{"kindRides":[{"id":"1","kind":"E_BIKE"},{"id":"2","kind":"gravel"},{"id":"3","kind":1}]}}"""));
        await using var _ = server;

        var rides = (await Query.Create().Register<Ride[]>("kindRides").Execute(client)).GetResponse<Ride[]>();

        // Unknown text falls back to Unknown, matching ignores case, and 1 maps to Road by
        // position.
        Assert.Equal([RideKind.Unknown, RideKind.Gravel, RideKind.Road], rides.Select(r => r.Kind));
    }

    [Fact]
    public async Task The_module_query_cache_answers_a_repeated_query_and_keeps_it_on_disk()
    {
        var (server, client) = await Start(_ => Json("""{"data":{"cachedMember":{"name":"Anna"}}}"""));
        await using var _ = server;
        Query Create() => Query.Create().Register<Member>("cachedMember");

        await Create().Execute(client);
        var again = await Create().Execute(client);

        // Only one request reached the server, so the second result came from the module's cache.
        Assert.Single(Queries);
        Assert.Equal("Anna", again.GetResponse<Member>().Name);
        // The disk entry is written after Execute returns, so the test polls a new
        // QueryStorageService until the stored response appears. ApiServer clears that folder once
        // per run.
        await Wait.For(() => new QueryStorageService().Get<QueryResponse>(Create()));
    }
}
