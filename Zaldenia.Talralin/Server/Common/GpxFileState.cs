/*
 * GPX file states stored as short and numbered from 1, so the default 0 names no state.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum GpxFileState : short
{
    Approved = 1,
    Inactive = 2,
    Pending = 3,
    DisabledByClub = 4
}
