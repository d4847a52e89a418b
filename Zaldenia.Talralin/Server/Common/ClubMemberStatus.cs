/*
 * Club membership states stored as a byte, each with a display key, running from Pending (0) to
 * Expired (4).
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum ClubMemberStatus : byte
{
    [Display("Common_ClubMemberStatus_Pending")]
    Pending,

    [Display("Common_ClubMemberStatus_Approved")]
    Approved,

    [Display("Common_ClubMemberStatus_Blocked")]
    Blocked,

    [Display("Common_ClubMemberStatus_Removed")]
    Removed,

    [Display("Common_ClubMemberStatus_Expired")]
    Expired,

    /// <summary>
    /// All sits at 255, the byte maximum, well apart from the real states, and has no display key.
    /// </summary>
    All = 255
}
