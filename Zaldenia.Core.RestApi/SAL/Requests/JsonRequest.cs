/*
 * Request whose body is the Request object serialized to JSON by Newtonsoft.Json and sent as UTF-8
 * application/json. Its headers come from the settable Headers dictionary.
 */
using System.Text;
using Zaldenia.Core.ApiBase.BL;
using Zaldenia.Core.ApiBase.BL.Contracts;

namespace Zaldenia.Core.RestApi.SAL.Requests;

public class JsonRequest<T> : IRequest
{
    public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
    public string Parameters { get; set; }
    public string Endpoint { get; set; }
    public bool RaiseDataChangedEvent { get; set; }
    public CacheSettings CacheSettings { get; set; }
    public T Request { get; set; }


    public virtual HttpContent GetContent()
    {
        // A null Request serializes to the JSON literal null rather than to an empty body.
        return new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Request), Encoding.UTF8,
            "application/json");
    }

    public virtual Dictionary<string, string> GetContentHeaders()
    {
        // Always returns a new empty dictionary, so no extra content headers are added.
        return new Dictionary<string, string>();
    }

    public virtual Dictionary<string, string> GetHeaders()
    {
        return Headers;
    }

    /// <summary>
    /// Does nothing, so RaiseDataChangedEvent triggers no callback here.
    /// </summary>
    public void OnDataChanged<TResult>(TResult result) where TResult : IResponse, new()
    {
    }
}
