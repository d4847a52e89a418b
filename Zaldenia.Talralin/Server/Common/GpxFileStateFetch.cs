/*
 * A fetch filter that reuses the GpxFileState numbers for Pending, Approved and Inactive.
 * DisabledByClub has no counterpart.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum GpxFileStateFetch : short
{
    Pending = GpxFileState.Pending,
    Approved = GpxFileState.Approved,
    Inactive = GpxFileState.Inactive,

    /// <summary>
    /// The combined filters sit at 9998 and 9999, far above the single state numbers.
    /// </summary>
    ApprovedAndInactive = 9998,
    All = 9999
}
