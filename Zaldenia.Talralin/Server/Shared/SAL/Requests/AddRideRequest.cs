namespace Zaldenia.Talralin.Server.Shared.SAL.Requests;

/// <summary>A new ride, or the changes to one (Id set).</summary>
public class AddRideRequest
{
    /// <summary>
    /// Leave null for a new ride.
    /// </summary>
    public string Id { get; set; }
    public string ClubId { get; set; }
    public string Title { get; set; }
    public DateTime StartTime { get; set; }
}
