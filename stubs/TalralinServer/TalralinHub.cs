// Stand-in for the Talralin server's SignalR hub: answers the app's pings (telling it whether it missed messages) and replays the
// messages sent since a time; the API sends its messages through it.
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;

namespace TalralinServer;

/// <summary>The messages the hub has sent: type name, JSON and time.</summary>
public class MessageLog
{
    private readonly List<(string Type, string Json, DateTime TimeStamp)> _messages = [];

    public void Add(string type, object message, DateTime timeStamp)
    {
        lock (_messages)
            _messages.Add((type, JsonConvert.SerializeObject(message), timeStamp));
    }

    public Tuple<string, string>[] Since(DateTime time)
    {
        lock (_messages)
            return _messages.Where(m => m.TimeStamp > time).Select(m => Tuple.Create(m.Type, m.Json)).ToArray();
    }
}

public class TalralinHub(MessageLog log) : Hub
{
    /// <summary>The app asks to be sent the club's messages again (after a ping error); every connection gets them.</summary>
    public Task Subscribe() => Task.CompletedTask;

    public Task Ping(PingRequest request) =>
        Clients.Caller.SendAsync("Ping", new { Error = (string?)null, ClientMissedMessages = log.Since(request.LastKnownMessageDateTime).Length > 0, TimeStamp = DateTime.Now });

    public Task FetchLastRequests(DateTime since) =>
        Clients.Caller.SendAsync("FetchLastRequests", new { Messages = log.Since(since), TimeStamp = DateTime.Now });
}

public class PingRequest
{
    public DateTime LastKnownMessageDateTime { get; set; }
}
