using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL.Contracts;
using Zaldenia.Talralin.Server.Common;

namespace Zaldenia.Talralin.Server.Shared.BL;

/// <summary>A participant of a ride: the member, how they take part and, in a split ride, the group they chose.</summary>
public class RideMember : IQlEntity
{
    /// <summary>
    /// Id, FirstName and LastName share Member's names, so the JSON copy fills them; the status and
    /// label are set afterwards.
    /// </summary>
    [Queryable] public string Id { get; set; }
    [Queryable] public string FirstName { get; set; }
    [Queryable] public string LastName { get; set; }
    [Queryable] public ParticipateStatus Status { get; set; }
    /// <summary>
    /// Null for a ride that is not split.
    /// </summary>
    [Queryable] public RideSplitLabel ParticipateLabel { get; set; }
}

/// <summary>One group of a split ride (e.g. a speed group).</summary>
public class RideSplitLabel : IQlEntity
{
    [Queryable] public string Id { get; set; }
    [Queryable] public string Title { get; set; }
}
