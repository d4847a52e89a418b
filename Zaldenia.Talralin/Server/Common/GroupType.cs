/*
 * Group kinds stored as short with values 0, 1, 2 and 4, without a [Flags] attribute.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum GroupType : short
{
    None = 0,
    Ride = 1,
    Gpx = 2,
    Member = 4
}
