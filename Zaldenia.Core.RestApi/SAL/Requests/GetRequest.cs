/*
 * Describes GET requests with an empty string body and a client that is told of new data.
 * OnDataChanged runs the request's own callback first and then forwards the result to the client.
 * The generic form also sets RaiseDataChangedEvent and adds a typed callback.
 */
using Zaldenia.Core.ApiBase.BL;
using Zaldenia.Core.ApiBase.BL.Contracts;
using Zaldenia.Core.ApiBase.Common;

namespace Zaldenia.Core.RestApi.SAL.Requests;

public class GetRequest<TResult> : GetRequest
    where TResult : class, IResponse, new()
{
    /// <summary>
    /// This is a separate property that hides the base class's untyped OnData; both can be set, and
    /// both are called.
    /// </summary>
    public Action<TResult> OnData { get; set; }


    public GetRequest(BaseRestClient client)
        : base(client)
    {
        RaiseDataChangedEvent = true;
    }

    public GetRequest(BaseRestClient client, Dictionary<string, string> headers)
        : base(client, headers)
    {
        RaiseDataChangedEvent = true;
    }


    public override void OnDataChanged<T>(T result)
    {
        // The cast uses as, so a result that is not a TResult reaches the typed callback as null.
        // The base call then runs the untyped callback and notifies the client.
        OnData?.Invoke(result as TResult);
        base.OnDataChanged(result);
    }
}

public class GetRequest : IRequest
{
    public Action<object> OnData { get; set; }

    public GetRequest(BaseRestClient client)
    {
        Headers = new Dictionary<string, string>();
        Client = client;
    }

    public GetRequest(BaseRestClient client, Dictionary<string, string> headers)
    {
        Client = client;
        // Keeps the caller's dictionary by reference, so later edits on either side are shared.
        Headers = headers;
    }

    public string Parameters { get; set; }
    public string Endpoint { get; set; }
    public bool RaiseDataChangedEvent { get; set; }
    public BaseRestClient Client { get; }
    public Dictionary<string, string> Headers { get; }
    public CacheSettings CacheSettings { get; set; }


    public virtual HttpContent GetContent()
    {
        // Always sends an empty string body.
        return new StringContent(string.Empty);
    }

    public virtual Dictionary<string, string> GetContentHeaders()
    {
        return new Dictionary<string, string>();
    }

    public virtual Dictionary<string, string> GetHeaders()
    {
        return Headers;
    }

    public virtual void OnDataChanged<TResult>(TResult result) where TResult : IResponse, new()
    {
        OnData?.Invoke(result);
        Client.OnDataChanged(result);
    }
}
