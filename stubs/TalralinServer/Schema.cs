// Stand-in for the Talralin server's GraphQL API: the queries and mutations the app sends, answered from the data in memory.
using GraphQL;
using Microsoft.AspNetCore.SignalR;

namespace TalralinServer;

public class Account
{
    public Member Member { get; set; }
}

/// <summary>A participant as the app shows them.</summary>
public class RideMember
{
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public ParticipateStatus Status { get; set; }
    public Label? ParticipateLabel { get; set; }
}

/// <summary>
/// A ride as the signed-in member sees it: their own status, the participants, how many ride along. A single ride (detailed) lists all
/// but those who said no; a ride in a list holds the riders (Yes) only, as the app's OnRideSubscription keeps a listed ride.
/// </summary>
public class RideResult
{
    public RideResult(Ride ride, ClubData data, bool detailed = false)
    {
        (Id, Title, Description, StartTime) = (ride.Id.ToString(), ride.Title, ride.Description, ride.StartTime);
        (LimitGroupSize, MaxGroupSize, IsWaiverEnabled, RideSplitGroupId, RideSplitLabels) = (ride.LimitGroupSize, ride.MaxGroupSize, ride.IsWaiverEnabled, ride.RideSplitGroupId, ride.RideSplitLabels);
        Participants = ride.Participants.Where(p => detailed ? p.Status != ParticipateStatus.No : p.Status == ParticipateStatus.Yes).Select(p => Mutation.ToRideMember(ride, p, data)).OrderBy(m => m.FirstName).ThenBy(m => m.LastName).ToList();
        ParticipantsCount = ride.Participants.Count(p => p.Status == ParticipateStatus.Yes);
        ParticipateStatus = ride.Participants.Find(p => p.MemberId == data.SignedInMemberId)?.Status ?? ParticipateStatus.Unknown;
    }

    public string Id { get; }
    public string Title { get; }
    public string? Description { get; }
    public DateTime StartTime { get; }
    public int ParticipantsCount { get; }
    public List<RideMember> Participants { get; }
    public bool LimitGroupSize { get; }
    public int MaxGroupSize { get; }
    public Guid? RideSplitGroupId { get; }
    public List<Label> RideSplitLabels { get; }
    public bool IsWaiverEnabled { get; }
    public ParticipateStatus ParticipateStatus { get; }
}

public class RideCalendar
{
    public DateTime Month { get; set; }
    public List<RideResult> Rides { get; set; }
}

public class PageInfo
{
    public bool HasNextPage { get; set; }
    public bool HasPreviousPage { get; set; }
}

/// <summary>A page of a list: the items from skip on, how many there are in all, and whether pages come before and after.</summary>
public abstract class Segment<T>
{
    protected Segment(IEnumerable<T> all, int skip, int take)
    {
        var items = all.ToList();
        Items = items.Skip(skip).Take(take).ToList();
        TotalCount = items.Count;
        PageInfo = new PageInfo { HasNextPage = skip + take < items.Count, HasPreviousPage = skip > 0 };
    }

    public List<T> Items { get; }
    public int TotalCount { get; }
    public PageInfo PageInfo { get; }
}

public class RideSegment(IEnumerable<RideResult> all, int skip, int take) : Segment<RideResult>(all, skip, take);

public class GpxFileSegment(IEnumerable<GpxFile> all, int skip, int take) : Segment<GpxFile>(all, skip, take);

public class FetchGpxFileResponse
{
    public GpxFile GpxFile { get; set; }
    public string Gpx { get; set; }
}

public class AddRideRequest
{
    public string? Id { get; set; }
    public string ClubId { get; set; }
    public string Title { get; set; }
    public DateTime StartTime { get; set; }
}

public class Query
{
    public static Account FetchData([FromServices] ClubData data) => new() { Member = data.SignedIn };

    public static RideResult Ride([FromServices] ClubData data, Guid id)
    {
        lock (data)
            return new RideResult(Find(data, id), data, detailed: true);
    }

    public static RideSegment Rides([FromServices] ClubData data, string clubId, FetchType type, int skip, int take)
    {
        lock (data)
            return new RideSegment(data.Rides.Where(r => r.ClubId == clubId && type switch
            {
                FetchType.History => r.StartTime < DateTime.UtcNow,
                FetchType.Upcoming => r.StartTime >= DateTime.UtcNow,
                _ => true
            }).OrderBy(r => r.StartTime).Select(r => new RideResult(r, data)), skip, take);
    }

    public static RideCalendar RideCalendar([FromServices] ClubData data, string clubId, DateTime month)
    {
        lock (data)
            return new RideCalendar
            {
                Month = month,
                Rides = data.Rides.Where(r => r.ClubId == clubId && r.StartTime.Year == month.Year && r.StartTime.Month == month.Month)
                    .OrderBy(r => r.StartTime).Select(r => new RideResult(r, data)).ToList()
            };
    }

    public static bool IsAccountLinked([FromServices] ClubData data, LinkedAccountType account) => data.LinkedAccounts.ContainsKey(account);

    public static GpxFileSegment LinkedGpxFiles([FromServices] ClubData data, LinkedAccountType account, int skip, int take) =>
        new(Files(data, account), skip, take);

    public static FetchGpxFileResponse LinkedGpxFile([FromServices] ClubData data, LinkedAccountType account, string id)
    {
        var file = Files(data, account).FirstOrDefault(f => f.Id == id) ?? throw new ExecutionError("No GPX file " + id) { Code = "NotFound" };
        return new FetchGpxFileResponse { GpxFile = file, Gpx = $"<?xml version=\"1.0\"?><gpx version=\"1.1\" creator=\"Talralin\"><trk><name>{System.Security.SecurityElement.Escape(file.Name)}</name></trk></gpx>" };
    }

    private static List<GpxFile> Files(ClubData data, LinkedAccountType account) =>
        data.LinkedAccounts.TryGetValue(account, out var files) ? files : throw new ExecutionError("The account is not linked") { Code = "AccountNotLinked" };

    internal static Ride Find(ClubData data, Guid id) =>
        data.Rides.Find(r => r.Id == id) ?? throw new ExecutionError("No ride " + id) { Code = "NotFound" };
}

public class Mutation
{
    /// <summary>
    /// The signed-in member takes part (or not) in a ride: the waiver must be accepted where the ride has one, and a full group takes
    /// no one more. Every connected app hears of it (OnRideSubscription).
    /// </summary>
    public static async Task<bool> Subscribe([FromServices] ClubData data, [FromServices] IHubContext<TalralinHub> hub, [FromServices] MessageLog log,
        bool waiver, Guid rideId, ParticipateStatus status, string? labelId = null)
    {
        RideSubscription message;
        lock (data)
        {
            var ride = Query.Find(data, rideId);
            if (ride.IsWaiverEnabled && !waiver && status != ParticipateStatus.No)
                throw new ExecutionError("The waiver is not accepted") { Code = "WaiverNotAccepted" };
            var participant = ride.Participants.Find(p => p.MemberId == data.SignedInMemberId);
            if (status == ParticipateStatus.Yes && participant?.Status != ParticipateStatus.Yes && ride.LimitGroupSize
                && ride.Participants.Count(p => p.Status == ParticipateStatus.Yes) >= ride.MaxGroupSize)
                throw new ExecutionError("The group is full") { Code = "MaxGroupSizeExceeded" };

            if (participant == null)
                ride.Participants.Add(participant = new Participant { MemberId = data.SignedInMemberId });
            (participant.Status, participant.LabelId) = (status, labelId);

            var now = DateTime.Now;
            message = new RideSubscription(rideId, status, ride.Participants.Count(p => p.Status == ParticipateStatus.Yes), ToRideMember(ride, participant, data), now.ToUniversalTime(), now);
        }
        log.Add("OnRideSubscriptionRequest", message, message.TimeStamp);
        await hub.Clients.All.SendAsync("OnRideSubscription", message);
        return true;
    }

    public static RideResult SaveRide([FromServices] ClubData data, AddRideRequest request)
    {
        lock (data)
        {
            var ride = request.Id is { } id ? Query.Find(data, Guid.Parse(id)) : new Ride { Id = Guid.NewGuid() };
            if (request.Id == null)
                data.Rides.Add(ride);
            (ride.ClubId, ride.Title, ride.StartTime) = (request.ClubId, request.Title, request.StartTime.ToUniversalTime());
            return new RideResult(ride, data);
        }
    }

    public static bool DeleteRide([FromServices] ClubData data, Guid id)
    {
        lock (data)
            return data.Rides.Remove(Query.Find(data, id));
    }

    internal static RideMember ToRideMember(Ride ride, Participant participant, ClubData data)
    {
        var member = data.Members.Single(m => m.Id == participant.MemberId);
        return new RideMember
        {
            Id = member.Id, FirstName = member.FirstName, LastName = member.LastName, Status = participant.Status,
            ParticipateLabel = ride.RideSplitLabels.Find(l => l.Id == participant.LabelId)
        };
    }
}

/// <summary>The hub's message that a member's participation in a ride changed (OnRideSubscriptionRequest in the app).</summary>
public record RideSubscription(Guid RideId, ParticipateStatus Status, int ParticipantCount, RideMember Member, DateTime TimeStampUtc, DateTime TimeStamp);
