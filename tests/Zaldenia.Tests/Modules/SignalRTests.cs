/*
 * Tests the SignalR module against a hub in a local server. The fixture starts one server and one
 * module for all tests in the class. The module connects at startup and pings with the configured
 * delay. The hub answers each ping with whether newer messages exist and replays its log through
 * FetchLastRequests. RideUpdatesService maps OnRideUpdate messages, adds them to its collection
 * and raises data updates; replayed messages go the same way. The tests cover connecting,
 * subscribing again after a ping error, message flow to a listening list, and reconnecting with
 * replay after the app returns from background.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using MvvmCross;
using Newtonsoft.Json;
using Zaldenia.Tests.Api;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Services;
using Zaldenia.Core.SignalR;
using Zaldenia.Core.SignalR.Attributes;
using Zaldenia.Core.SignalR.Common;
using Zaldenia.Core.SignalR.Data;
using Zaldenia.Core.SignalR.Services;
using Xunit;

namespace Zaldenia.Tests.ModuleTests;

/// <summary>The hub URL is a setting that the test points at the hub it starts.</summary>
public class TestSignalRConfigurationAttribute() : SignalRConfigurationAttribute(HubUrlSetting)
{
    /// <summary>
    /// Passed to the base attribute by the primary constructor, so it must be set before the
    /// attribute is constructed; the fixture sets it before starting the module.
    /// </summary>
    public static string HubUrlSetting;
}

[TestSignalRConfiguration(ConnectAtStartup = true, AttachLifeCycleEvents = true, PingDelay = 50)]
public class SignalRSettings;

public class PingRequest : IPingRequest
{
    public DateTime LastKnownMessageDateTime { get; set; }
    public DateTime TimeStamp { get; set; }
    public bool IsDataResponse => false;
}

public class PingResponse : IPingResponse
{
    public string Error { get; set; }
    public bool ClientMissedMessages { get; set; }
    /// <summary>
    /// Any non-empty Error counts as an error; the hub fills it from PingError for one reply only.
    /// </summary>
    public bool HasError => !string.IsNullOrEmpty(Error);
    public DateTime TimeStamp { get; set; }
    public bool IsDataResponse => false;
}

public class FetchLastRequestsResponse : IFetchLastRequestsResponse
{
    public Tuple<string, string>[] Messages { get; set; }
    public DateTime TimeStamp { get; set; }
    public bool IsDataResponse => false;
}

/// <summary>
/// Among the message types shown, this is the only one whose IsDataResponse is true.
/// </summary>
public class RideUpdate : ISignalRMessage, IListItem
{
    public string Id { get; set; }
    public DateTime TimeStamp { get; set; }
    public bool IsDataResponse => true;
}

public class AppSignalRService : BaseSignalRService<PingRequest, PingResponse, FetchLastRequestsResponse>;

/// <summary>An app service as ParticipateService: maps its hub message and handles replayed ones the same way.</summary>
public class RideUpdatesService : ISignalRService
{
    public ObservableCollection<RideUpdate> Rides { get; } = [];
    public List<string> Replayed { get; } = [];
    /// <summary>
    /// Resolved from the IoC container on every access, so BaseSignalRService must be registered
    /// before this class is constructed.
    /// </summary>
    private BaseSignalRService SignalRService => Mvx.IoCProvider.Resolve<BaseSignalRService>();

    public RideUpdatesService() => SignalRService.RegisterService(this);

    /// <summary>
    /// Binds the hub method name "OnRideUpdate" to the handler below, with the payload read as
    /// RideUpdate.
    /// </summary>
    public void MapFunctions() => SignalRService.MapFunction<RideUpdate>("OnRideUpdate", OnRideUpdate);

    /// <summary>
    /// Records the Id of each replayed RideUpdate before handling it like a live one. The
    /// background test can then tell replays apart from live updates.
    /// </summary>
    public void HandleRequest(ISignalRMessage message)
    {
        if (message is RideUpdate update)
        {
            Replayed.Add(update.Id);
            OnRideUpdate(update);
        }
    }

    private void OnRideUpdate(RideUpdate update)
    {
        Rides.Add(update);
        SignalRService.InvokeDataUpdate(this, update);
    }
}

public class TestAppService : AppService;

/// <summary>The hub: answers pings (telling the client whether it missed messages) and replays its message log.</summary>
public class RideHub : Hub
{
    /// <summary>
    /// The state is static because SignalR creates a hub instance per call, and tests read it from
    /// outside the hub.
    /// </summary>
    public static readonly ConcurrentQueue<PingRequest> Pings = new();
    public static string PingError;
    public static int Subscribes;
    private static readonly List<RideUpdate> Sent = [];

    public void Subscribe() => Interlocked.Increment(ref Subscribes);

    public Task Ping(PingRequest request)
    {
        Pings.Enqueue(request);
        lock (Sent)
            return Clients.Caller.SendAsync("Ping", new PingResponse { Error = Interlocked.Exchange(ref PingError, null), ClientMissedMessages = Sent.Any(m => m.TimeStamp > request.LastKnownMessageDateTime), TimeStamp = DateTime.Now });
    }

    public Task FetchLastRequests(DateTime since)
    {
        lock (Sent)
            return Clients.Caller.SendAsync("FetchLastRequests", new FetchLastRequestsResponse
            {
                Messages = Sent.Where(m => m.TimeStamp > since).Select(m => Tuple.Create(nameof(RideUpdate), JsonConvert.SerializeObject(m))).ToArray(),
                TimeStamp = DateTime.Now
            });
    }

    /// <summary>
    /// The message is logged before it is broadcast, so a client that is disconnected now can still
    /// fetch it later.
    /// </summary>
    public static Task Publish(IHubContext<RideHub> hub, RideUpdate update)
    {
        lock (Sent)
            Sent.Add(update);
        return hub.Clients.All.SendAsync("OnRideUpdate", update);
    }
}

public sealed class SignalRFixture : IAsyncLifetime
{
    public ApiServer Server { get; private set; }
    public IHubContext<RideHub> Hub => Server.Services.GetRequiredService<IHubContext<RideHub>>();
    public TestAppService App { get; private set; }
    public RideUpdatesService Rides { get; private set; }

    public async Task InitializeAsync()
    {
        Server = await ApiServer.Start(app => app.MapHub<RideHub>("/rides"), services: s => s.AddSignalR().AddNewtonsoftJsonProtocol());
        // Set before TestSetup.Start, because the configuration attribute reads it when
        // constructed.
        TestSignalRConfigurationAttribute.HubUrlSetting = Server.Url + "rides";
        await TestSetup.Start(typeof(ZaldeniaSignalR));
        // The casts rely on this assembly's TestAppService and RideUpdatesService being the
        // registered implementations.
        App = (TestAppService)Mvx.IoCProvider.Resolve<IAppControllerService>();
        Rides = (RideUpdatesService)Mvx.IoCProvider.Resolve<ISignalRService>();
    }

    public async Task DisposeAsync()
    {
        // Disconnects the client before the server is disposed.
        await ZaldeniaSignalR.Service.Disconnect();
        await Server.DisposeAsync();
    }
}

public class SignalRTests(SignalRFixture fixture) : IClassFixture<SignalRFixture>
{
    private static BaseSignalRService Service => ZaldeniaSignalR.Service;

    [Fact]
    public async Task The_module_connects_to_the_configured_hub_pings_and_handles_the_reply()
    {
        Assert.IsType<AppSignalRService>(Service);
        // A non-default LastPingReceived shows that a ping reply has reached the client.
        await Wait.For(() => Service.LastPingReceived > default(DateTime) ? Service : null);
        Assert.True(Service.ConnectionActive);
        Assert.NotEmpty(RideHub.Pings);
    }

    [Fact]
    public async Task A_ping_error_makes_the_client_subscribe_again()
    {
        // The next ping reply carries this error, and the client is expected to call Subscribe on
        // the hub in response.
        RideHub.PingError = "Unsubscribed";
        await Service.Ping();
        await Wait.For(() => RideHub.Subscribes > 0 ? Service : null);
    }

    [Fact]
    public async Task A_hub_message_reaches_the_mapped_function_the_data_update_and_the_listening_list()
    {
        // The list listens to the service's collection, so updates added by the mapped handler are
        // expected to appear in it.
        var list = new SignalRObservableCollection<RideUpdate>();
        list.SetListenerSource(fixture.Rides.Rides);
        var updates = new ConcurrentQueue<ISignalRMessage>();
        EventHandler<ISignalRMessage> onDataUpdate = (sender, message) => updates.Enqueue(message);
        Service.OnDataUpdate += onDataUpdate;

        await RideHub.Publish(fixture.Hub, new RideUpdate { Id = "ride-1", TimeStamp = DateTime.Now });

        var item = await Wait.For(() => list.FirstOrDefault(r => r.Id == "ride-1"));
        Assert.Same(item, await Wait.For(() => updates.FirstOrDefault()));
        // The message's timestamp must have advanced LastMessageTimeStamp. The handler and
        // listener are removed at the end because the fixture is shared with other tests.
        Assert.True(Service.LastMessageTimeStamp >= item.TimeStamp);
        Service.OnDataUpdate -= onDataUpdate;
        list.RemoveListenerSource();
    }

    [Fact]
    public async Task Background_disconnects_and_foreground_reconnects_and_replays_the_missed_messages_in_order()
    {
        // Entering background is expected to close the connection; the wait ends once
        // ConnectionActive is false.
        fixture.App.OnEnterBackground();
        await Wait.For(() => Service.ConnectionActive ? null : Service);

        var now = DateTime.Now;
        // Both messages are published while the client is away, so they exist only in the hub's
        // log. They are published out of timestamp order: missed-2 first, with the later time.
        await RideHub.Publish(fixture.Hub, new RideUpdate { Id = "missed-2", TimeStamp = now.AddSeconds(2) });
        await RideHub.Publish(fixture.Hub, new RideUpdate { Id = "missed-1", TimeStamp = now.AddSeconds(1) });
        fixture.App.OnEnterForeground();

        await Wait.For(() => fixture.Rides.Replayed.Count >= 2 ? fixture.Rides : null);
        Assert.True(Service.ConnectionActive);
        // After returning to foreground the client must reconnect and replay the two missed
        // messages ordered by timestamp, missed-1 then missed-2, and nothing else.
        Assert.Equal(["missed-1", "missed-2"], fixture.Rides.Replayed.Take(2));
        Assert.Empty(fixture.Rides.Replayed.Except(["missed-1", "missed-2"]));
    }
}
