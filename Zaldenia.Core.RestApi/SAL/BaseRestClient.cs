/*
 * Base for typed JSON HTTP clients: the verb helpers all funnel into ExecuteRequest, which fills
 * in request metadata, consults the optional query cache under a one-caller gate and otherwise
 * calls DoExecuteRequest. DoExecuteRequest builds a fresh HttpClient per attempt, applies headers
 * and the bearer token, sends through the supplied delegate and turns the reply into T in
 * HandleResponseAsync. Failures go through OnException and HandleException, which retry with a
 * growing delay until MaxRetryCount is reached. For cache entries loaded from storage,
 * HandleShadowConfig can start a background online fetch that refreshes the cache, and
 * DoUpdateableGet turns those later results into updates of an UpdateableResponse.
 */
using System.Net;
using Zaldenia.Core.ApiBase.BL;
using Zaldenia.Core.ApiBase.BL.Contracts;
using Zaldenia.Core.ApiBase.Common;
using Zaldenia.Core.ApiBase.Services.Implementations;
using Zaldenia.Core.ApiBase.Services;
using Zaldenia.Core.RestApi.BL.Exceptions;
using Zaldenia.Core.RestApi.Common;
using Zaldenia.Core.RestApi.SAL.Realtime;
using Zaldenia.Core.RestApi.SAL.Requests;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Reflection;
using Exception = System.Exception;
using Microsoft.Maui.Networking;

namespace Zaldenia.Core.RestApi.SAL;

public abstract class BaseRestClient
{
    /// <summary>
    /// Supplies the bearer token for authenticated calls; a null token makes SetAuthorizationHeader
    /// throw UnauthorizedAccessException, which OnException turns into a RestException without
    /// retrying.
    /// </summary>
    protected abstract Task<string?> GetToken();

    /// <summary>
    /// Milliseconds multiplied by the current retry count in HandleException; with the defaults the
    /// retries wait 0, 100 and 200 ms.
    /// </summary>
    protected int RetryCountDelay { get; set; } = 100;

    /// <summary>
    /// Retries after the first attempt, so the default 3 allows up to four attempts in total.
    /// </summary>
    protected int MaxRetryCount { get; set; } = 3;

    /// <summary>
    /// Joined to action strings by plain concatenation in DoGet and PrepareRequest, and also used
    /// as HttpClient.BaseAddress, so an action must fit directly after it.
    /// </summary>
    protected string BaseUrl { get; set; }

    /// <summary>
    /// Applied to the client's request headers, not to the content, and only for requests that send
    /// a body.
    /// </summary>
    protected virtual Dictionary<string, string> DefaultContentHeaders { get; } = new();

    protected virtual Dictionary<string, string> DefaultRequestHeaders { get; } = new();

    /// <summary>
    /// Copied into settings when they are built, so a change after CreateDefaultCacheSettings has
    /// memoized its settings does not reach them.
    /// </summary>
    protected TimeSpan CacheDuration { get; set; } = TimeSpan.FromMinutes(15);

    /// <summary>
    /// Admits one caller at a time to the cache lookup-or-add step in ExecuteRequest; the resulting
    /// task is awaited only after the gate is released.
    /// </summary>
    private SemaphoreSlim CacheGate { get; } = new(1, 1);

    public RestApiOptions Options { get; }

    protected BaseRestClient(string baseUrl, RestApiOptions options)
    {
        BaseUrl = baseUrl;
        Options = options;
        // Virtual call from the base constructor: an override runs before the derived constructor
        // body, so it can rely only on BaseUrl and Options.
        SetupCaching();
    }

    /// <summary>
    /// Created only with EnableStorageCaching; ExecuteRequest awaits its Initialize before every
    /// request.
    /// </summary>
    protected IQueryStorageService? QueryStorageService { get; set; }

    /// <summary>
    /// Created only with EnableCaching; with that flag set and this still null, the cached path in
    /// ExecuteRequest throws NullReferenceException.
    /// </summary>
    protected IQueryCacheService? QueryCacheService { get; set; }

    private CacheSettings? CacheSettings { get; set; }

    protected virtual void SetupCaching()
    {
        // The storage service is created first because it is passed into the cache service;
        // without EnableStorageCaching the cache service receives null.
        if (Options.HasFlag(RestApiOptions.EnableStorageCaching))
        {
            QueryStorageService = new QueryStorageService();
        }

        if (Options.HasFlag(RestApiOptions.EnableCaching))
        {
            QueryCacheService = new QueryCacheService(
                CreateDefaultCacheSettings,
                QueryStorageService
            );
        }
    }

    /// <summary>
    /// Passed to QueryCacheService as a factory; the first call builds and stores the settings, and
    /// later calls return the same instance. Both file caching and IsCacheEnabled follow the
    /// storage flag here, not EnableCaching.
    /// </summary>
    protected CacheSettings CreateDefaultCacheSettings()
    {
        return CacheSettings ??= new CacheSettings
        {
            AllowFileCache = Options.HasFlag(RestApiOptions.EnableStorageCaching),
            IsCacheEnabled = Options.HasFlag(RestApiOptions.EnableStorageCaching),
            CacheDuration = CacheDuration,
        };
    }

    public virtual void OnDataChanged<TResult>(TResult result)
        where TResult : IResponse, new() { }

    /// <summary>
    /// Without explicit settings the cache is skipped, because ExecuteRequest bypasses it when
    /// IsCacheEnabled is false. AuthPost, AuthPatch and AuthPut differ from this only in verb and
    /// in requesting the bearer token.
    /// </summary>
    protected virtual Task<T> Post<T>(
        string action,
        IRequest request,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        return ExecuteRequest<T>(
            action,
            request,
            (client, action, request) => client.PostAsync(action, request),
            false,
            cacheSettings ?? new CacheSettings() { IsCacheEnabled = false }
        );
    }

    protected virtual Task<T> AuthPost<T>(
        string action,
        IRequest request,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        return ExecuteRequest<T>(
            action,
            request,
            (client, action, request) => client.PostAsync(action, request),
            true,
            cacheSettings ?? new CacheSettings() { IsCacheEnabled = false }
        );
    }

    protected virtual Task<T> AuthPatch<T>(
        string action,
        IRequest request,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        return ExecuteRequest<T>(
            action,
            request,
            (client, action, request) => client.PatchAsync(action, request),
            true,
            cacheSettings ?? new CacheSettings() { IsCacheEnabled = false }
        );
    }

    protected virtual Task<T> AuthPut<T>(
        string action,
        IRequest request,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        return ExecuteRequest<T>(
            action,
            request,
            (client, action, request) => client.PutAsync(action, request),
            true,
            cacheSettings ?? new CacheSettings() { IsCacheEnabled = false }
        );
    }

    /// <summary>
    /// The DELETE message is built by hand so that the request body can be attached to it.
    /// </summary>
    protected virtual Task<T> AuthDelete<T>(
        string action,
        IRequest request,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        return ExecuteRequest<T>(
            action,
            request,
            (client, action, content) =>
            {
                // action is relative here and resolves against the client's BaseAddress.
                var request = new HttpRequestMessage(HttpMethod.Delete, action) { Content = content };
                return client.SendAsync(request);
            },
            true,
            cacheSettings ?? new CacheSettings() { IsCacheEnabled = false }
        );
    }

    /// <summary>
    /// A null request becomes a plain GetRequest. Null cacheSettings are passed on unchanged, so
    /// with EnableCaching set the cache is used.
    /// </summary>
    protected virtual Task<T> AuthGet<T>(
        string action,
        GetRequest? request = null,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        return DoGet<T>(action, true, request ?? new GetRequest(this), cacheSettings);
    }

    /// <summary>
    /// Returns once the first result arrives; later cache or online results reach onUpdate through
    /// the response.
    /// </summary>
    protected virtual async Task<UpdateableResponse<T>> AuthGet<T>(
        string action,
        Action<T> onUpdate,
        GetRequest? request = null,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        return await DoUpdateableGet(action, true, onUpdate, request, cacheSettings);
    }

    protected virtual Task<T> Get<T>(
        string action,
        GetRequest? request = null,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        return DoGet<T>(action, false, request ?? new GetRequest(this), cacheSettings);
    }

    protected virtual async Task<UpdateableResponse<T>> Get<T>(
        string action,
        Action<T> onUpdate,
        GetRequest? request = null,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        return await DoUpdateableGet(action, false, onUpdate, request, cacheSettings);
    }

    /// <summary>
    /// The OnData closures capture the shouldSetData variable itself, not its value. Before the
    /// first result is stored, a callback only replaces a Local result with a non-Local one (see
    /// CanSetResponse). Once the flag is flipped after the await, any non-null result is accepted.
    /// </summary>
    protected virtual async Task<UpdateableResponse<T>> DoUpdateableGet<T>(
        string action,
        bool auth,
        Action<T> onUpdate,
        GetRequest request,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        // The updateable overloads pass their request on unchanged, so null can arrive here; it is
        // replaced by a typed GetRequest<T> so that the typed branch below is taken.
        if (request == null)
        {
            request = new GetRequest<T>(this);
        }

        var response = new UpdateableResponse<T>(onUpdate);
        var shouldSetData = false;

        if (request is GetRequest<T> getRequest)
        {
            getRequest.RaiseDataChangedEvent = true;
            getRequest.OnData = (d) =>
            {
                if (CanSetResponse(response, d, shouldSetData))
                {
                    response.UpdateResult(d, shouldSetData);
                }
            };
        }
        else
        {
            // For untyped requests the data is cast with as, so data of another type arrives as
            // null and CanSetResponse rejects it.
            request.RaiseDataChangedEvent = true;
            request.OnData = (d) =>
            {
                if (CanSetResponse(response, d as T, shouldSetData))
                {
                    response.UpdateResult(d as T, shouldSetData);
                }
            };
        }

        var apiResponse = await DoGet<T>(
            action,
            auth,
            request,
            cacheSettings
        );

        // The awaited result is always stored, with shouldSetData false.
        response.UpdateResult(apiResponse, false);
        shouldSetData = true;
        return response;
    }

    /// <summary>
    /// Example: the current response is Local and the new data is OnlineQueryFailed, which gives
    /// true; new data that is Local gives false; any non-null data once shouldSetData is true gives
    /// true.
    /// </summary>
    protected virtual bool CanSetResponse<T>(UpdateableResponse<T> response, T? apiResponse, bool shouldSetData)
        where T : class, IResponse, new()
    {
        if (apiResponse == null) return false;
        if (shouldSetData) return true;

        return apiResponse.Source != FetchSource.Local &&
               response.Source == FetchSource.Local;
    }

    /// <summary>
    /// The request's body is never sent for GET. The absolute URI is built from BaseUrl + action,
    /// while the request object still flows into ExecuteRequest for caching, headers and
    /// notification.
    /// </summary>
    protected virtual async Task<T> DoGet<T>(
        string action,
        bool auth,
        GetRequest request,
        CacheSettings? cacheSettings = null
    )
        where T : class, IResponse, new()
    {
        return await ExecuteRequest<T>(
            action,
            request,
            (client, action, content) =>
            {
                var req = new HttpRequestMessage { Method = HttpMethod.Get, RequestUri = new Uri(BaseUrl + action) };
                return client.SendAsync(req);
            },
            auth,
            cacheSettings
        );
    }

    /// <summary>
    /// Acts only on HttpRequestHeaders. It uses reflection to build the runtime's internal
    /// HeaderDescriptor through its non-public two-parameter constructor with (key, true), then
    /// calls the non-public two-parameter TryAddWithoutValidation. Any failure, such as those
    /// members being absent, is reported through Modules.AppCenter when it is set, and the header
    /// is skipped.
    /// </summary>
    protected virtual void AddContentHeader(HttpHeaders headers, string key, string value)
    {
        if (headers is System.Net.Http.Headers.HttpRequestHeaders requestHeaders)
        {
            try
            {
                var methods = requestHeaders.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic);

                var headerDescriptorCtor = requestHeaders.GetType()
                    .Assembly
                    .GetType("System.Net.Http.Headers.HeaderDescriptor")
                    .GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)
                    .First(c => c.GetParameters().Length == 2);

                var headerDescriptor = headerDescriptorCtor.Invoke([key, true]);

                methods
                    .First(i => i.Name == "TryAddWithoutValidation" && i.GetParameters().Length == 2)
                    .Invoke(requestHeaders, [headerDescriptor, value]);
            }
            catch (Exception ex)
            {
                Modules.AppCenter?.TrackError(ex);
            }
        }
    }

    protected virtual Task AddContentHeaders(
        HttpClient client,
        IRequest? request,
        HttpContent? content
    )
    {
        foreach (var item in DefaultContentHeaders)
        {
            AddContentHeader(client.DefaultRequestHeaders, item.Key, item.Value);
        }

        // A null content means no per-request content headers. DoExecuteRequest calls this method
        // only for non-null requests, which is why request! holds below.
        if (content == null) return Task.CompletedTask;

        var headers = request!.GetContentHeaders();
        foreach (var h in headers)
        {
            // HttpContentHeaders.Add validates names, so a header that belongs on requests throws
            // here; DoExecuteRequest's general catch then sends it to the retry path.
            content.Headers.Add(h.Key, h.Value);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The client is new for each attempt, so these Add calls never pile up across attempts. The
    /// order is accept, authorization, class defaults, then per-request headers added with
    /// validation.
    /// </summary>
    protected virtual async Task AddRequestHeaders(
        HttpClient client,
        IRequest? request,
        bool authenticated
    )
    {
        client.DefaultRequestHeaders.Add("accept", "application/json");

        await SetAuthorizationHeader(client, authenticated);

        foreach (var item in DefaultRequestHeaders)
        {
            AddContentHeader(client.DefaultRequestHeaders, item.Key, item.Value);
        }

        if (request == null) return;

        var headers = request.GetHeaders();
        foreach (var h in headers)
        {
            client.DefaultRequestHeaders.Add(h.Key, h.Value);
        }
    }

    protected virtual async Task SetAuthorizationHeader(HttpClient client, bool authenticated)
    {
        if (!authenticated) return;

        var token = await GetToken();

        if (token == null)
        {
            throw new UnauthorizedAccessException("User not authenticated");
        }

        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
    }

    /// <summary>
    /// The cache is bypassed when EnableCaching is off or settings explicitly disable it. Otherwise
    /// a hit returns the cached value marked Success and Local, and may start a shadow fetch. A
    /// miss registers the live request with the cache.
    /// </summary>
    protected virtual async Task<T> ExecuteRequest<T>(
        string action,
        IRequest? request,
        Func<HttpClient, string, HttpContent?, Task<HttpResponseMessage>> httpMethod,
        bool authenticated,
        CacheSettings? settings = null
    )
        where T : class, IResponse, new()
    {
        Task<T>? result = null;

        // A null storage service yields a completed task, so this await is a no-op without storage
        // caching.
        await (QueryStorageService?.Initialize() ?? Task.CompletedTask);

        // Runs before the cache lookup, so the request already carries Endpoint, Parameters and
        // CacheSettings when QueryCacheService sees it.
        PrepareRequest(request, action);

        // Null settings evaluate as null == false, which is false, so the cached path is used;
        // only an explicit IsCacheEnabled of false bypasses it.
        if (!Options.HasFlag(RestApiOptions.EnableCaching) || settings?.IsCacheEnabled == false)
        {
            result = DoExecuteRequest<T>(action, request, 0, httpMethod, authenticated);
        }
        else
        {
            try
            {
                await CacheGate.WaitAsync();

                if (QueryCacheService == null)
                    throw new NullReferenceException(
                        "QueryCacheService is null"
                    );

                var data = QueryCacheService.Get<T>(request!);

                if (data != null)
                {
                    result = data.AsTask<T>().ContinueWith((task) =>
                    {
                        if (task.Result is IResponse response)
                        {
                            response.Success = true;
                            response.Source = FetchSource.Local;
                        }

                        return task.Result;
                    });

                    // This may throw NoInternetException synchronously. By then result already
                    // holds the cached task, so the catch below returns cached data marked
                    // NetworkException.
                    var onlineTask = HandleShadowConfig<T>(data, action, request, httpMethod, authenticated, settings);

                    // Waits for the cached value first, then prefers the online result. If the
                    // shadow task faults or yields null, as it does when no shadow fetch was
                    // started, the cached value is returned.
                    if (settings is { ShadowFetchOnlineFirst: true })
                    {
                        var offlineResult = await result;
                        result = onlineTask.ContinueWith((task) => task.IsFaulted || task.Result == null ? offlineResult : task.Result);
                    }
                }
                else
                {
                    result = QueryCacheService
                        .Add(
                            request!,
                            DoExecuteRequest<T>(action, request, 0, httpMethod, authenticated)
                        );
                }
            }
            catch (NoInternetException)
            {
                // This continuation runs after the one that set Local, so the final Source is
                // NetworkException.
                result = result!.ContinueWith((task =>
                {
                    if (!task.IsFaulted)
                    {
                        task.Result.Source = FetchSource.NetworkException;
                    }

                    return task.Result;
                }));
            }
            finally
            {
                // Released in finally, so a throw inside the gate never leaves it held.
                CacheGate.Release();
            }
        }

        var response = await result;

        // HandleShadowConfig may have set this flag, so the final response is passed to
        // OnDataChanged.
        if (request?.RaiseDataChangedEvent ?? false)
        {
            request.OnDataChanged(response);
        }

        return response;
    }

    protected virtual bool HasInternet()
    {
        // Only full Internet access counts; limited or local-only access is treated as offline.
        return Connectivity.NetworkAccess == NetworkAccess.Internet;
    }

    protected virtual async Task WaitForInternet()
    {
        // Polls every 50 ms with no timeout, so the call waits for as long as the device stays
        // offline.
        while (!HasInternet())
        {
            await Task.Delay(50);
        }
    }

    /// <summary>
    /// JsonSerializationException, NoInternetException and RestException propagate unchanged. Every
    /// other exception goes to OnException, which may call this method again with a higher
    /// retryCount.
    /// </summary>
    protected virtual async Task<T> DoExecuteRequest<T>(
        string action,
        IRequest? request,
        int retryCount,
        Func<HttpClient, string, HttpContent?, Task<HttpResponseMessage>> httpMethod,
        bool authenticated
    )
        where T : class
    {
        HttpContent? content = null;
        bool shouldClearCache = false;

        try
        {
            if (Options.HasFlag(RestApiOptions.WaitForInternet))
            {
                await WaitForInternet();
            }

            if (Options.HasFlag(RestApiOptions.ReturnOnNoInternet) && !HasInternet())
            {
                throw new NoInternetException();
            }

            using var client = new HttpClient() { BaseAddress = new Uri(BaseUrl) };
            await AddRequestHeaders(client, request, authenticated);

            // GET and null requests send no body and leave the cache alone; any other request
            // sends content and, once it succeeds, clears the cached entries of type T.
            if (request is not GetRequest and not null)
            {
                shouldClearCache = true;
                content = request?.GetContent();
                await AddContentHeaders(client, request, content);
            }

            using var response = await httpMethod(client, action, content);

            var result = await HandleResponseAsync<T>(response, retryCount, action);

            if (shouldClearCache)
            {
                ClearCache<T>();
            }

            return result;
        }
        catch (JsonSerializationException ex)
        {
            throw;
        }
        catch (NoInternetException ex)
        {
            throw;
        }
        catch (Exception ex)
        {
            // RestException is final: it covers auth failures, empty replies, host lookup failures
            // and status codes after the last retry, so it is rethrown rather than retried.
            if (ex is RestException) throw;

            return await OnException<T>(ex, action, request, retryCount, httpMethod, authenticated);
        }
    }

    /// <summary>
    /// Acts only for entries loaded from storage, and only when FetchOfflineAndUpdate or
    /// ShadowFetchEnabled allows it. The fetch runs on the thread pool and its task is registered
    /// with the cache. ExecuteRequest awaits it only for ShadowFetchOnlineFirst.
    /// </summary>
    protected virtual Task<T> HandleShadowConfig<T>(
        CacheEntry entry,
        string action,
        IRequest? request,
        Func<HttpClient, string, HttpContent?, Task<HttpResponseMessage>> httpMethod,
        bool authenticated,
        CacheSettings? settings = null
    )
        where T : class, IResponse, new()
    {
        if (entry.FromStorage)
        {
            if (Options.HasFlag(RestApiOptions.FetchOfflineAndUpdate) || settings?.ShadowFetchEnabled == true)
            {
                request!.RaiseDataChangedEvent = true;
                if (Options.HasFlag(RestApiOptions.ReturnOnNoInternet) && !HasInternet())
                {
                    throw new NoInternetException();
                }

                return Task.Run(async () =>
                {
                    var task = DoExecuteRequest<T>(action, request, 0, httpMethod, authenticated)
                        .ContinueWith(task =>
                        {
                            // On failure the cached value is reported again with Source
                            // OnlineQueryFailed and OnShadowFetchFailed is called. Reading
                            // task.Result then rethrows, so the returned task is faulted.
                            if (task.IsFaulted)
                            {
                                entry.AsTask<T>().ContinueWith((cacheTask) =>
                                {
                                    cacheTask.Result.Source = FetchSource.OnlineQueryFailed;
                                    request.OnDataChanged(cacheTask.Result);
                                });
                                OnShadowFetchFailed(task.Exception);
                            }

                            return task.Result;
                        });

                    return await QueryCacheService!.Add(request!, task);
                });
            }
        }

        // With no shadow fetch a completed null task is returned, which the ShadowFetchOnlineFirst
        // continuation treats as missing.
        return Task.FromResult<T>(default!);
    }

    protected virtual void OnShadowFetchFailed(Exception exception)
    { }

    /// <summary>
    /// Example: a BaseUrl with host h and path /v1, plus action /items?page=2, gives Endpoint
    /// "h/v1/items" and Parameters "?page=2", with no scheme or port. Existing CacheSettings on the
    /// request are kept.
    /// </summary>
    protected virtual void PrepareRequest(IRequest? request, string action)
    {
        if (request == null || action == null) return;

        var uri = new Uri(BaseUrl + action);
        request.Endpoint = uri.Host + uri.LocalPath;
        request.Parameters = uri.Query;
        request.CacheSettings ??= new CacheSettings
        {
            AllowFileCache = Options.HasFlag(RestApiOptions.EnableStorageCaching),
            IsCacheEnabled = Options.HasFlag(RestApiOptions.EnableCaching),
            ShadowFetchEnabled = Options.HasFlag(RestApiOptions.FetchOfflineAndUpdate),
            CacheDuration = CacheDuration,
        };
    }

    protected virtual async Task<T> OnException<T>(
        Exception ex,
        string action,
        IRequest? request,
        int retryCount,
        Func<HttpClient, string, HttpContent?, Task<HttpResponseMessage>> httpMethod,
        bool authenticated
    )
        where T : class
    {
        // Auth failures and empty 204 replies are wrapped as RestException, which DoExecuteRequest
        // rethrows without retrying.
        if (ex is UnauthorizedAccessException or NoContentException)
        {
            throw new RestException(ex);
        }

        // Host resolution failures are recognised only by their message text and are likewise not
        // retried.
        if (ex.Message.Contains("Unable to resolve host", StringComparison.OrdinalIgnoreCase) ||
            ex.Message.Contains("No address associated with hostname", StringComparison.OrdinalIgnoreCase))
        {
            throw new RestException(ex);
        }

        // retryCount is passed before the lambda increments it. Example: a first failure at 0
        // waits 0 ms, then retries with 1; the failure at 3 gives up.
        return await HandleException(
            () => DoExecuteRequest<T>(action, request, ++retryCount, httpMethod, authenticated),
            ex,
            retryCount
        );
    }

    /// <summary>
    /// By default a 401 becomes UnauthorizedAccessException and then a non-retried RestException.
    /// An override that returns normally lets HandleResponseAsync fall through to
    /// OnInvalidStatusCode.
    /// </summary>
    protected virtual Task OnUnauthorized(string content)
    {
        throw new UnauthorizedAccessException();
    }

    protected virtual Task OnUnprocessableEntity(string content)
    {
        return Task.CompletedTask;
    }

    protected virtual Task OnNotFound(string content)
    {
        return Task.CompletedTask;
    }

    protected virtual Task<T> OnInvalidStatusCode<T>(
        HttpResponseMessage response,
        string content,
        int retryCount,
        string action
    )
    {
        // Below the limit the NullReferenceException goes through DoExecuteRequest's general catch
        // to OnException, which causes another attempt.
        if (retryCount < MaxRetryCount)
        {
            throw new NullReferenceException("Retry failed http attempt");
        }

        var message =
            $"Http call {action} failed with responsecode {response.StatusCode} and message {content}";

        // At the limit the failure is reported through Modules.AppCenter when it is set, then
        // thrown as a RestException carrying the status, body and action.
        Modules.AppCenter?.TrackEvent(message);

        throw new RestException(response.StatusCode, content, action);
    }

#pragma warning disable CA1822 // Mark members as static
    protected virtual async Task<T> OnSuccessStatusCode<T>(HttpResponseMessage response)
#pragma warning restore CA1822
    {
       // The body is deserialized with Newtonsoft.Json; a body of "null" yields null despite the !
       // operator.
       var content = await response.Content.ReadAsStringAsync();
       return JsonConvert.DeserializeObject<T>(content)!;
    }

    protected virtual async Task<T> HandleResponseAsync<T>(HttpResponseMessage response, int retryCount, string action)
    {
        // Only 204 counts as no content; it throws NoContentException, which OnException turns
        // into a RestException.
        if (!ShouldProcessContent(response))
        {
            throw new NoContentException();
        }

        if (!response.IsSuccessStatusCode)
        {
            var content = await response.Content.ReadAsStringAsync();

            if (response.StatusCode == HttpStatusCode.UnprocessableEntity)
            {
                await OnUnprocessableEntity(content);
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                await OnUnauthorized(content);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                await OnNotFound(content);
            }

            return await OnInvalidStatusCode<T>(response, content, retryCount, action);
        }

        return await OnSuccessStatusCode<T>(response);
    }

    protected virtual bool ShouldProcessContent(HttpResponseMessage response)
    {
        return response.StatusCode != HttpStatusCode.NoContent;
    }

    /// <summary>
    /// Waits retryCount × RetryCountDelay ms, then runs retryFunc. Once retryCount reaches
    /// MaxRetryCount it reports the error through Modules.AppCenter when set and throws it.
    /// </summary>
    private async Task<T> HandleException<T>(
        Func<Task<T>> retryFunc,
        Exception ex,
        int retryCount
    )
    {
        if (retryCount < MaxRetryCount)
        {
            await Task.Delay(retryCount * RetryCountDelay);
            return await retryFunc();
        }

        Modules.AppCenter?.TrackError(ex);
        throw ex;
    }

    protected virtual void ClearCache()
    {
        QueryCacheService?.Clear();
    }

    /// <summary>
    /// Clears only the cache entries stored for TResult; DoExecuteRequest calls this after
    /// successful writes.
    /// </summary>
    protected virtual void ClearCache<TResult>()
    {
        QueryCacheService?.Clear<TResult>();
    }

    protected virtual void Remove<TResponse>(IInput input)
    {
        QueryCacheService?.Remove<TResponse>(input);
    }
}
