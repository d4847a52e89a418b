/*
 * Tests the REST base client through ClubRestClient, a subclass that fixes a bearer token and
 * default headers and records the status hooks and data-changed calls. Each test starts an
 * ApiServer, often the counting server, whose answers carry a running count, so a name like "news
 * 2" marks the second server hit. The tests cover the HTTP verbs, in-memory and disk caching,
 * updateable gets that give cached data before fresh data, error hooks, offline fallback, default
 * headers and certificate pinning.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Maui.Networking;
using Xunit;
using Zaldenia.Core.ApiBase.BL;
using Zaldenia.Core.ApiBase.Common;
using Zaldenia.Core.ApiBase.Services.Implementations;
using Zaldenia.Core.RestApi.BL.Exceptions;
using Zaldenia.Core.RestApi.Common;
using Zaldenia.Core.RestApi.SAL;
using Zaldenia.Core.RestApi.SAL.Realtime;
using Zaldenia.Core.RestApi.SAL.Requests;
using Zaldenia.Core.RestApi.SAL.Responses;

namespace Zaldenia.Tests.Api;

public class Item
{
    public string Name { get; set; }
}

/// <summary>A REST client as an app writes one on BaseRestClient.</summary>
public class ClubRestClient : BaseRestClient
{
    public ClubRestClient(string baseUrl, RestApiOptions options) : base(baseUrl, options) => RetryCountDelay = 0;

    public List<string> Hooks { get; } = [];

    /// <summary>
    /// A concurrent queue lets OnDataChanged add results from any thread while a test reads them.
    /// </summary>
    public ConcurrentQueue<object> Changed { get; } = new();

    public override void OnDataChanged<TResult>(TResult result) => Changed.Enqueue(result);

    /// <summary>
    /// Every authorized request is expected to carry this value as "Bearer secret-token" in the
    /// Authorization header.
    /// </summary>
    protected override Task<string?> GetToken() => Task.FromResult<string?>("secret-token");

    /// <summary>
    /// The header test expects request headers on every request, but content headers only when
    /// there is a body: a GET sees X-Client alone.
    /// </summary>
    protected override Dictionary<string, string> DefaultRequestHeaders { get; } = new() { ["X-Client"] = "zaldenia" };

    protected override Dictionary<string, string> DefaultContentHeaders { get; } = new() { ["X-Content-Source"] = "app" };

    /// <summary>
    /// Each hook records the status and body, then defers to the base. For a 401 the test still
    /// expects a RestException that wraps an UnauthorizedAccessException.
    /// </summary>
    protected override Task OnUnauthorized(string content) { Hooks.Add("401 " + content); return base.OnUnauthorized(content); }

    protected override Task OnNotFound(string content) { Hooks.Add("404 " + content); return base.OnNotFound(content); }

    protected override Task OnUnprocessableEntity(string content) { Hooks.Add("422 " + content); return base.OnUnprocessableEntity(content); }

    public Task<SimpleResponse<Item>> GetItem(string action, CacheSettings? settings = null) => Get<SimpleResponse<Item>>(action, cacheSettings: settings);

    /// <summary>
    /// With FetchOfflineAndUpdate this overload can return a cached result first and pass the fresh
    /// server answer to onUpdate later.
    /// </summary>
    public Task<UpdateableResponse<SimpleResponse<Item>>> GetItem(string action, Action<SimpleResponse<Item>> onUpdate) => Get<SimpleResponse<Item>>(action, onUpdate);

    public Task<SimpleResponse<Item>> Send(string method, string action, Item item)
    {
        var request = new JsonRequest<Item> { Request = item };
        // Any other method, including "GET", falls back to an authorized GET without a body.
        return method switch
        {
            "POST" => AuthPost<SimpleResponse<Item>>(action, request),
            "PUT" => AuthPut<SimpleResponse<Item>>(action, request),
            "PATCH" => AuthPatch<SimpleResponse<Item>>(action, request),
            "DELETE" => AuthDelete<SimpleResponse<Item>>(action, request),
            _ => AuthGet<SimpleResponse<Item>>(action)
        };
    }

    /// <summary>Whether the cached answer for this get has been written to the file storage.</summary>
    public string Stored(string action)
    {
        // Prepares a request for the action the way a get does and asks the client's cache for it.
        // The action comes back only when the entry was read from storage, so Wait.For gets null
        // until the disk write is done.
        var request = new GetRequest(this);
        PrepareRequest(request, action);
        return QueryCacheService?.Get<SimpleResponse<Item>>(request)?.FromStorage == true ? action : null;
    }
}

public class RestClientTests
{
    /// <summary>Answers every path with its name and a running count, so a test sees which answers came from the server.</summary>
    private static Task<ApiServer> CountingServer(Func<int, Task> delay = null)
    {
        // All requests to this server share this count; Interlocked keeps it exact when requests
        // overlap.
        var count = 0;
        return ApiServer.Start(app => app.MapGet("/{**path}", async (string path) =>
        {
            var n = Interlocked.Increment(ref count);
            // delay receives this request's number, so a test can slow down later answers only.
            await (delay?.Invoke(n) ?? Task.CompletedTask);
            return Results.Json(new { success = true, data = new Item { Name = $"{path} {n}" } });
        }));
    }

    [Fact]
    public async Task Get_post_put_patch_and_delete_send_json_with_the_bearer_token()
    {
        await using var server = await ApiServer.Start(app => app.Map("/rides/7", async (HttpRequest request) =>
            Results.Json(new { success = true, data = new Item { Name = $"{request.Method} {request.Headers.Authorization} {await new StreamReader(request.Body).ReadToEndAsync()}" } })));
        var client = new ClubRestClient(server.Url, RestApiOptions.None);

        // GET sends no body, so the echoed name ends with the space after the token.
        Assert.Equal("GET Bearer secret-token ", (await client.Send("GET", "rides/7", null)).Data.Name);
        foreach (var method in new[] { "POST", "PUT", "PATCH", "DELETE" })
            Assert.Equal(method + " Bearer secret-token {\"Name\":\"Brevet\"}", (await client.Send(method, "rides/7", new Item { Name = "Brevet" })).Data.Name);
    }

    [Fact]
    public async Task An_updateable_get_returns_the_cached_answer_then_the_fresh_one()
    {
        // The first answer comes at once and later ones wait 300 ms, so a cached answer can return
        // before the fresh one arrives.
        await using var server = await CountingServer(n => Task.Delay(n > 1 ? 300 : 0));
        var client = new ClubRestClient(server.Url, RestApiOptions.EnableCaching | RestApiOptions.EnableStorageCaching | RestApiOptions.FetchOfflineAndUpdate);
        // The first get fills the memory and disk caches and passes its result to OnDataChanged.
        var first = await client.GetItem("news", _ => { });
        Assert.Equal("news 1", first.Result.Data.Name);
        Assert.Contains(first.Result, client.Changed);
        await Wait.For(() => client.Stored("news"));

        var update = new TaskCompletionSource<SimpleResponse<Item>>();
        // The second get returns "news 1" from the cache with Source Local. The delayed server
        // answer "news 2" then arrives through the callback with Source Online.
        var response = await client.GetItem("news", fresh => update.TrySetResult(fresh));

        Assert.Equal("news 1", response.Result.Data.Name);
        Assert.Equal(FetchSource.Local, response.Source);
        // The bounded wait makes a missing callback fail the test rather than hang it.
        var fresh = await update.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("news 2", fresh.Data.Name);
        Assert.Equal(FetchSource.Online, fresh.Source);
    }

    [Fact]
    public async Task Answers_are_cached_in_memory_and_on_disk_as_the_options_and_settings_say()
    {
        await using var server = await CountingServer();
        var memory = new ClubRestClient(server.Url, RestApiOptions.EnableCaching);

        Assert.Equal("clubs 1", (await memory.GetItem("clubs")).Data.Name);
        var cached = await memory.GetItem("clubs");
        Assert.Equal(("clubs 1", FetchSource.Local), (cached.Data.Name, cached.Source));
        // Counting from the start: request 1 answers "clubs 1" and the repeat is served from
        // memory as Local. IsCacheEnabled = false forces request 2, giving "clubs 2".
        // ShadowFetchOnlineFirst still returns the cached "clubs 1".
        Assert.Equal("clubs 2", (await memory.GetItem("clubs", new CacheSettings { IsCacheEnabled = false })).Data.Name);
        Assert.Equal("clubs 1", (await memory.GetItem("clubs", new CacheSettings { ShadowFetchOnlineFirst = true })).Data.Name);
        // Without EnableStorageCaching nothing reaches the disk.
        Assert.Null(memory.Stored("clubs"));

        var disk = new ClubRestClient(server.Url, RestApiOptions.EnableCaching | RestApiOptions.EnableStorageCaching);
        await disk.GetItem("members");
        await Wait.For(() => disk.Stored("members"));
    }

    [Fact]
    public async Task Unauthorized_not_found_and_unprocessable_answers_reach_their_hooks()
    {
        await using var server = await ApiServer.Start(app => app.MapGet("/status/{code:int}", (int code) => Results.Content("body " + code, statusCode: code)));
        var client = new ClubRestClient(server.Url, RestApiOptions.None);

        var unauthorized = await Assert.ThrowsAsync<RestException>(() => client.GetItem("status/401"));
        Assert.IsType<UnauthorizedAccessException>(unauthorized.InnerException);
        Assert.Equal(HttpStatusCode.NotFound, (await Assert.ThrowsAsync<RestException>(() => client.GetItem("status/404"))).StatusCode);
        Assert.Equal(HttpStatusCode.UnprocessableEntity, (await Assert.ThrowsAsync<RestException>(() => client.GetItem("status/422"))).StatusCode);
        // Distinct makes the check independent of how often each hook runs for one request; only
        // the order and content are fixed.
        Assert.Equal(["401 body 401", "404 body 404", "422 body 422"], client.Hooks.Distinct());
    }

    [Fact]
    public async Task Without_a_connection_the_cached_answer_comes_from_the_offline_source()
    {
        await using var server = await CountingServer();
        var client = new ClubRestClient(server.Url, RestApiOptions.EnableCaching | RestApiOptions.EnableStorageCaching
                                                    | RestApiOptions.FetchOfflineAndUpdate | RestApiOptions.ReturnOnNoInternet);
        // The disk cache is filled while online, before the network is cut.
        await client.GetItem("rides/upcoming");
        await Wait.For(() => client.Stored("rides/upcoming"));

        // NetworkAccess is shared state, so the finally block restores Internet for later tests.
        Connectivity.NetworkAccess = NetworkAccess.None;
        try
        {
            var offline = await client.GetItem("rides/upcoming");
            // The stored action comes back from storage as OfflineNoInternet. An action that was
            // never fetched throws NoInternetException.
            Assert.Equal(("rides/upcoming 1", FetchSource.OfflineNoInternet), (offline.Data.Name, offline.Source));
            await Assert.ThrowsAsync<NoInternetException>(() => client.GetItem("rides/history"));
        }
        finally
        {
            Connectivity.NetworkAccess = NetworkAccess.Internet;
        }
    }

    [Fact]
    public async Task Default_request_and_content_headers_are_sent()
    {
        await using var server = await ApiServer.Start(app => app.Map("/headers", (HttpRequest request) =>
            Results.Json(new { success = true, data = new Item { Name = $"{request.Headers["X-Client"]}|{request.Headers["X-Content-Source"]}" } })));
        var client = new ClubRestClient(server.Url, RestApiOptions.None);

        // The GET carries no content, so only the request header arrives; the POST body adds the
        // content header.
        Assert.Equal("zaldenia|", (await client.GetItem("headers")).Data.Name);
        Assert.Equal("zaldenia|app", (await client.Send("POST", "headers", new Item())).Data.Name);
    }

    [Fact]
    public async Task Certificate_pinning_checks_the_hosts_own_certificate_before_the_web_call()
    {
        using var key = RSA.Create(2048);
        using var certificate = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        var handshakes = 0;
        // Counting calls to the certificate selector proves the pinning service made its own TLS
        // connection to the host.
        await using var server = await ApiServer.Start(app => app.MapGet("/", () => "ok"), listen => listen.UseHttps(new HttpsConnectionAdapterOptions
        {
            ServerCertificateSelector = (_, _) => { Interlocked.Increment(ref handshakes); return certificate; }
        }));
        var webCalled = false;

        // a self-signed certificate is never pinned (a trusted one cannot be made on this machine)
        Assert.False(await new CertificatePinningService().Pin(new Uri(server.Url).Authority, "CN=localhost", () => Task.FromResult(webCalled = true)));
        Assert.True(handshakes > 0);
        // The pin failed, so the web call passed last is not run.
        Assert.False(webCalled);
    }
}
