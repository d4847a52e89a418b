// Stand-in for the Talralin server's data: members (one of them the signed-in member), clubs, rides and the GPX files of the
// linked accounts, read from data.json into memory at start; the API's mutations change it.
using Newtonsoft.Json;

namespace TalralinServer;

public enum LanguageCode { Dutch, English, Frysian }
public enum ParticipateStatus { Unknown, Yes, No, Interested, Waiting }
public enum FetchType { All, History, Upcoming }
public enum LinkedAccountType { Unknown, Strava, RWGPS }

public class Member
{
    public string Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public LanguageCode Language { get; set; }
}

public class Club
{
    public string Id { get; set; }
    public string Name { get; set; }
}

public class Label
{
    public string Id { get; set; }
    public string Title { get; set; }
}

public class Participant
{
    public string MemberId { get; set; }
    public ParticipateStatus Status { get; set; }
    public string? LabelId { get; set; }
}

public class Ride
{
    public Guid Id { get; set; }
    public string ClubId { get; set; }
    public string Title { get; set; }
    public string? Description { get; set; }
    /// <summary>In data.json: the start as days from today (UTC), so that the rides stay ahead of or behind whoever runs it.</summary>
    public double StartInDays { set => StartTime = DateTime.UtcNow.Date.AddDays(value); }
    [JsonIgnore] public DateTime StartTime { get; set; }
    public bool LimitGroupSize { get; set; }
    public int MaxGroupSize { get; set; }
    public bool IsWaiverEnabled { get; set; }
    public Guid? RideSplitGroupId { get; set; }
    public List<Label> RideSplitLabels { get; set; } = [];
    public List<Participant> Participants { get; set; } = [];
}

public class GpxFile
{
    public string Id { get; set; }
    public string Name { get; set; }
    public double Distance { get; set; }
}

public class ClubData
{
    public string SignedInMemberId { get; set; }
    public List<Member> Members { get; set; } = [];
    public List<Club> Clubs { get; set; } = [];
    public List<Ride> Rides { get; set; } = [];
    /// <summary>The GPX files of each account the signed-in member has linked.</summary>
    public Dictionary<LinkedAccountType, List<GpxFile>> LinkedAccounts { get; set; } = [];

    public Member SignedIn => Members.Single(m => m.Id == SignedInMemberId);

    public static ClubData Load(string file) => JsonConvert.DeserializeObject<ClubData>(File.ReadAllText(file))!;
}
