using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL.Contracts;
using Zaldenia.Talralin.Server.Common;

namespace Zaldenia.Talralin.Server.Shared.BL;

/// <summary>A club member as the server hands it out.</summary>
public class Member : IQlEntity
{
    /// <summary>
    /// RideParticipateViewModel copies a Member into a RideMember through JSON, which fills only
    /// fields with the same names.
    /// </summary>
    [Queryable] public string Id { get; set; }
    [Queryable] public string FirstName { get; set; }
    [Queryable] public string LastName { get; set; }
    [Queryable] public LanguageCode Language { get; set; }
}
