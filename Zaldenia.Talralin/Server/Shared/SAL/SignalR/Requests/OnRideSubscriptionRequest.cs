/*
 * A participation change for one ride. RideParticipateViewModel also builds one itself after a
 * subscribe succeeds.
 */
using Newtonsoft.Json;
using Zaldenia.Core.SignalR.Data;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Server.Shared.SAL.SignalR.Requests;

/// <summary>The hub's message that a member's participation in a ride changed.</summary>
public class OnRideSubscriptionRequest : ISignalRMessage
{
    public Guid RideId { get; set; }
    public ParticipateStatus Status { get; set; }
    /// <summary>
    /// The ride's participant count after the change.
    /// </summary>
    public int ParticipantCount { get; set; }
    public RideMember Member { get; set; }
    public DateTime TimeStampUtc { get; set; }
    public DateTime TimeStamp { get; set; }

    /// <summary>
    /// This is true, which sets the message apart from the ping messages that return false.
    /// JsonIgnore keeps the flag out of the sent JSON.
    /// </summary>
    [JsonIgnore]
    public bool IsDataResponse => true;
}
