/*
 * The three message types SignalRService is typed with: the ping the app sends, the hub's answer
 * to it, and the response that carries earlier messages.
 */
using Newtonsoft.Json;
using Zaldenia.Core.SignalR.Data;

namespace Zaldenia.Talralin.Server.Shared.SAL.SignalR.Requests;

/// <summary>The app's ping to the hub: the time of the last data message it has.</summary>
public class PingRequest : IPingRequest
{
    public DateTime LastKnownMessageDateTime { get; set; }
    public DateTime TimeStamp { get; set; }

    [JsonIgnore]
    public bool IsDataResponse => false;
}

public class PingResponse : IPingResponse
{
    public string Error { get; set; }
    /// <summary>
    /// Set in the hub's answer. The app sends LastKnownMessageDateTime in its ping for the hub to
    /// compare against.
    /// </summary>
    public bool ClientMissedMessages { get; set; }
    /// <summary>
    /// A null or empty Error counts as no error.
    /// </summary>
    public bool HasError => !string.IsNullOrEmpty(Error);
    public DateTime TimeStamp { get; set; }

    [JsonIgnore]
    public bool IsDataResponse => false;
}

public class FetchLastRequestsResponse : IFetchLastRequestsResponse
{
    /// <summary>
    /// Each entry is a pair of strings.
    /// </summary>
    public Tuple<string, string>[] Messages { get; set; }
    public DateTime TimeStamp { get; set; }

    [JsonIgnore]
    public bool IsDataResponse => false;
}
