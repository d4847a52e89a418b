/*
 * Tests how ride participation flows between the test server and the app's ride objects. Hub
 * messages pushed through the server's IHubContext change the counts and participant lists of
 * rides the app has already fetched. A subscription made while the app is in the background
 * reaches those rides once it comes back. The participate command opens dialogs whose taps post
 * the member's status to the server. Each test starts a fresh TalralinDevice, resolves app
 * services with Get<T> and hands Wait.For a lambda that returns null until the asynchronous update
 * has landed.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Zaldenia.Core.SignalR.Data;
using Zaldenia.Talralin.Core.SAL;
using Zaldenia.Talralin.Core.Services;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.Shared.BL;
using static Zaldenia.Tests.Talralin.TalralinDevice;
using Server = TalralinServer;

namespace Zaldenia.Tests.Talralin;

public class ParticipateTests
{
    /// <summary>
    /// Only the Id is set; it is the club the upcoming and historic ride lists are fetched for.
    /// </summary>
    private static readonly Club Club = new() { Id = "c-talralin" };
    /// <summary>
    /// Ride ids kept as strings, because the app's ride objects compare Id with a string, while the
    /// API and the server lookup take Guid.Parse of them.
    /// </summary>
    private const string Sunday = "11111111-1111-4111-8111-111111111111", Training = "22222222-2222-4222-8222-222222222222", Gravel = "33333333-3333-4333-8333-333333333333", Coast = "44444444-4444-4444-8444-444444444444";

    /// <summary>
    /// Pushes "OnRideSubscription" to every hub client, as the server does when a member's status
    /// changes. Status is cast between the app's and the server's enums by numeric value. count is
    /// the ride's new participant count.
    /// </summary>
    private static Task Send(TalralinDevice app, string rideId, string memberId, string firstName, ParticipateStatus status, int count) =>
        app.Server.Services.GetRequiredService<IHubContext<Server.TalralinHub>>().Clients.All.SendAsync("OnRideSubscription", new Server.RideSubscription(Guid.Parse(rideId),
            (Server.ParticipateStatus)status, count, new Server.RideMember { Id = memberId, FirstName = firstName, LastName = "Jansen", Status = (Server.ParticipateStatus)status }, DateTime.UtcNow, DateTime.Now));

    /// <summary>The ride's participants, read on the main thread, where the hub's updates change them.</summary>
    private static RideMember[] Participants(BaseRide ride) => Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => ride.Participants.ToArray()).Result;

    /// <summary>
    /// Returns the server's record for m-anna, the signed-in member, or null while she has no
    /// record for that ride. Single throws if the ride id is unknown to ClubData.
    /// </summary>
    private static Server.Participant OnServer(TalralinDevice app, string rideId) =>
        app.Server.Services.GetRequiredService<Server.ClubData>().Rides.Single(r => r.Id == Guid.Parse(rideId)).Participants.SingleOrDefault(p => p.MemberId == "m-anna");

    [Fact]
    public async Task Hub_messages_update_the_rides_the_app_holds()
    {
        await using var app = await TalralinDevice.Start();
        var api = Get<IRidesApi>();
        // The same ride is held twice: once from FetchRide and once from the upcoming list, and
        // both must follow the hub.
        var detailed = await api.FetchRide(Guid.Parse(Sunday));
        var listed = (await api.FetchUpcomingRides(Club)).Items;
        var (sunday, training) = (listed.Single(r => r.Id == Sunday), listed.Single(r => r.Id == Training));
        var updates = new ConcurrentQueue<ISignalRMessage>();
        // Every message the service raises is queued so the last assertion can check count and
        // order. A ConcurrentQueue is used because the handler may run off the test thread.
        Get<SignalRService>().OnDataUpdate += (sender, message) => updates.Enqueue(message);

        // Cor joining with count 3 sets both copies to 3. The detailed ride lists participants in
        // first-name order, while the listed ride puts Cor first. The member's own status stays
        // Unknown because the message concerns someone else.
        await Send(app, Sunday, "m-cor", "Cor", ParticipateStatus.Yes, 3);
        await Wait.For(() => sunday.ParticipantsCount == 3 && detailed.ParticipantsCount == 3 ? detailed : null);
        Assert.Equal(["Bas", "Cor", "Dirk", "Eva"], Participants(detailed).Select(p => p.FirstName));
        Assert.Equal("m-cor", Participants(sunday)[0].Id);
        Assert.Equal(ParticipateStatus.Unknown, detailed.ParticipateStatus);

        // Cor's No removes him from both lists and the count drops to 2.
        await Send(app, Sunday, "m-cor", "Cor", ParticipateStatus.No, 2);
        await Wait.For(() => sunday.ParticipantsCount == 2 && detailed.ParticipantsCount == 2 ? detailed : null);
        Assert.DoesNotContain(Participants(detailed).Concat(Participants(sunday)), p => p.Id == "m-cor");

        // The member's own subscription comes back over the hub: UserIsParticipating becomes true
        // on both copies, Anna joins the list and the count goes from 2 to 3.
        Assert.True(await api.Subscribe(false, Guid.Parse(Sunday), ParticipateStatus.Yes, null));
        await Wait.For(() => detailed.UserIsParticipating && sunday.UserIsParticipating ? detailed : null);
        Assert.Equal(["Anna", "Bas", "Dirk", "Eva"], Participants(detailed).Select(p => p.FirstName));
        Assert.Equal(3, detailed.ParticipantsCount);

        // A message for a ride the app does not hold must change no count. Four queued updates
        // means Cor Yes, Cor No, Anna Yes and this one all arrived, in that order.
        await Send(app, Guid.NewGuid().ToString(), "m-cor", "Cor", ParticipateStatus.Yes, 1);
        await Wait.For(() => updates.Count == 4 ? updates : null);
        Assert.Equal((3, 3, 3), (detailed.ParticipantsCount, sunday.ParticipantsCount, training.ParticipantsCount));
        Assert.Equal([ParticipateStatus.Yes, ParticipateStatus.No, ParticipateStatus.Yes, ParticipateStatus.Yes], updates.Cast<Zaldenia.Talralin.Server.Shared.SAL.SignalR.Requests.OnRideSubscriptionRequest>().Select(u => u.Status));
    }

    [Fact]
    public async Task Messages_sent_while_the_app_was_in_the_background_are_replayed_when_it_comes_back()
    {
        await using var app = await TalralinDevice.Start();
        var sunday = await Get<IRidesApi>().FetchRide(Guid.Parse(Sunday));
        var signalR = Get<SignalRService>();
        // The first ping shows the hub connection is up before the app is sent to the background.
        await Wait.For(() => signalR.LastPingReceived > default(DateTime) ? signalR : null);

        app.Device.Background();
        await Wait.For(() => signalR.ConnectionActive ? null : signalR);
        // The API call succeeds while the hub is disconnected, but its message is not received, so
        // 300 ms later the ride still shows Unknown.
        Assert.True(await Get<IRidesApi>().Subscribe(false, Guid.Parse(Sunday), ParticipateStatus.Interested, null));
        await Task.Delay(300);
        Assert.Equal(ParticipateStatus.Unknown, sunday.ParticipateStatus);
        // Coming back to the foreground replays the missed message, so the ride turns Interested
        // and Anna appears with that status.
        app.Device.Foreground();

        await Wait.For(() => sunday.ParticipateStatus == ParticipateStatus.Interested ? sunday : null);
        Assert.Contains(Participants(sunday), p => p.Id == "m-anna" && p.Status == ParticipateStatus.Interested);
    }

    [Fact]
    public async Task The_participate_command_asks_how_the_member_takes_part_or_offers_the_waiting_list_of_a_full_group()
    {
        await using var app = await TalralinDevice.Start();
        var (api, command, device) = (Get<IRidesApi>(), Get<ParticipateService>().RideParticipateCommand, app.Device);
        // The historic list holds exactly one ride, and the command refuses to run for it.
        Assert.False(command.CanExecute((await api.FetchHistoricRides(Club)).Items.Single()));

        var sunday = await api.FetchRide(Guid.Parse(Sunday));
        command.Execute(sunday);
        var dialog = await Wait.For(() => device.Dialogs.Count == 1 ? device.Screen() : null);
        Assert.Contains("\"Sunday morning ride\"", dialog);
        Assert.Contains("AppButton \"Maybe\"", dialog);
        Assert.True(device.Tap("I'm riding"));
        await Wait.For(() => sunday.UserIsParticipating && device.Dialogs.Count == 0 ? sunday : null);
        Assert.Equal((3, ParticipateStatus.Yes), (sunday.ParticipantsCount, (ParticipateStatus)OnServer(app, Sunday).Status));
        Assert.Contains(Participants(sunday), p => p.Id == "m-anna");

        var coast = await api.FetchRide(Guid.Parse(Coast));
        command.Execute(coast);
        await Wait.For(() => device.Dialogs.Count == 1 ? device : null);
        Assert.True(device.Tap("I'm riding"));
        // The first tap on Coast sends nothing within 500 ms, so the server has no record. Only
        // after the waiver box is ticked does the same button subscribe.
        await Task.Delay(500);
        Assert.Null(OnServer(app, Coast));
        Assert.True(device.Tap("I accept the waiver"));
        Assert.True(device.Tap("I'm riding"));
        await Wait.For(() => coast.UserIsParticipating && device.Dialogs.Count == 0 ? coast : null);

        var training = await api.FetchRide(Guid.Parse(Training));
        command.Execute(training);
        dialog = await Wait.For(() => device.Dialogs.Count == 1 ? device.Screen() : null);
        // Training is full, so the dialog offers the waiting list. Joining it sets Waiting and
        // leaves the count at 3.
        Assert.Contains("This ride is full.", dialog);
        Assert.True(device.Tap("Waiting list"));
        await Wait.For(() => training.ParticipateStatus == ParticipateStatus.Waiting && device.Dialogs.Count == 0 ? training : null);
        Assert.Equal((3, ParticipateStatus.Waiting), (training.ParticipantsCount, (ParticipateStatus)OnServer(app, Training).Status));
        // For a ride the member waits on, the command offers to leave the waiting list, which sets
        // No in the app and on the server.
        command.Execute(training);
        await Wait.For(() => device.Dialogs.Count == 1 ? device : null);
        Assert.True(device.Tap("Leave the waiting list"));
        await Wait.For(() => training.ParticipateStatus == ParticipateStatus.No ? training : null);
        Assert.Equal(ParticipateStatus.No, (ParticipateStatus)OnServer(app, Training).Status);

        await Get<SignalRService>().Disconnect(); // only the app's own update applies: it keeps the group chosen in the menu
        var gravel = await api.FetchRide(Guid.Parse(Gravel));
        command.Execute(gravel);
        await Wait.For(() => device.Dialogs.Count == 1 ? device : null);
        Assert.True(device.Tap("Waiting list"));
        // "Waiting list" on Gravel opens a group menu; the test waits until it is shown before
        // picking the A group.
        await Wait.For(() => device.Screen().Contains("B group (25 km/h)") ? device : null);
        Assert.True(device.Tap("A group (30 km/h)"));
        await Wait.For(() => gravel.ParticipateStatus == ParticipateStatus.Waiting ? gravel : null);
        // The server stores the chosen group's label id. The app's own entry for Anna carries the
        // label title, and Wait.For repeats the lookup until she appears.
        Assert.Equal("l-a", OnServer(app, Gravel).LabelId);
        Assert.Equal("A group (30 km/h)", (await Wait.For(() => Participants(gravel).FirstOrDefault(p => p.Id == "m-anna"))).ParticipateLabel.Title);
    }
}
