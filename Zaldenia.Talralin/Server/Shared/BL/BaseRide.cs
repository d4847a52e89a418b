using System.Collections.ObjectModel;
using MvvmCross.ViewModels;
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL.Contracts;
using Zaldenia.Talralin.Server.Common;

namespace Zaldenia.Talralin.Server.Shared.BL;

/// <summary>A ride as lists show it; the signed-in member's status and the participants follow the hub's updates.</summary>
public class BaseRide : MvxNotifyPropertyChanged, IQlEntity
{
    private ParticipateStatus _participateStatus;

    /// <summary>
    /// Holds a Guid as text, and callers parse it: Guid.Parse throws on anything else.
    /// </summary>
    [Queryable] public string Id { get; set; }
    [Queryable] public string Title { get; set; }
    [Queryable] public DateTime StartTime { get; set; }
    /// <summary>
    /// Kept apart from Participants.Count.
    /// </summary>
    [Queryable] public int ParticipantsCount { get; set; }
    [Queryable] public ObservableCollection<RideMember> Participants { get; set; } = [];
    [Queryable] public bool LimitGroupSize { get; set; }
    [Queryable] public int MaxGroupSize { get; set; }
    [Queryable] public Guid? RideSplitGroupId { get; set; }
    [Queryable] public RideSplitLabel[] RideSplitLabels { get; set; } = [];
    [Queryable] public bool IsWaiverEnabled { get; set; }

    /// <summary>How the signed-in member takes part.</summary>
    [Queryable]
    public ParticipateStatus ParticipateStatus
    {
        get => _participateStatus;
        set
        {
            _participateStatus = value;
            RaisePropertyChanged();
        }
    }

    public bool UserIsParticipating => ParticipateStatus == ParticipateStatus.Yes;

    /// <summary>
    /// Compared with local time, so StartTime is taken as local.
    /// </summary>
    public bool IsInPast => StartTime < DateTime.Now;

    /// <summary>
    /// Example: MaxGroupSize 20 with 20 participants gives true. With MaxGroupSize 0, any count
    /// gives true.
    /// </summary>
    public bool MaxGroupSizeExceeded => ParticipantsCount >= MaxGroupSize;
}

/// <summary>A ride as its own page shows it: every participant, and the description.</summary>
public class DetailedRide : BaseRide
{
    [Queryable] public string Description { get; set; }
}
