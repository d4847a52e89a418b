/*
 * Compass directions plus Unknown, each with a display key. Unknown is 0 and so is the default
 * value.
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum Direction
{
    [Display("Common_Direction_Unknown")]
    Unknown,

    /// <summary>
    /// North through NorthWest hold the values 1 to 8 in clockwise order.
    /// </summary>
    [Display("Common_Direction_North")]
    North,

    [Display("Common_Direction_NorthEast")]
    NorthEast,

    [Display("Common_Direction_East")]
    East,

    [Display("Common_Direction_SouthEast")]
    SouthEast,

    [Display("Common_Direction_South")]
    South,

    [Display("Common_Direction_SouthWest")]
    SouthWest,

    [Display("Common_Direction_West")]
    West,

    [Display("Common_Direction_NorthWest")]
    NorthWest
}
