/*
 * Ride kinds numbered implicitly from Race 0 to Other 5.
 */
using Zaldenia.Core.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum RideType
    {
        /// <summary>
        /// Each Display key ends in its member's value, so reordering members breaks that match.
        /// </summary>
        [Display("RideType_0")]
        Race = 0,
        [Display("RideType_1")]
        ATB,
        [Display("RideType_2")]
        Cross,
        [Display("RideType_3")]
        Tour,
        [Display("RideType_4")]
        Virtual,
        [Display("RideType_5")]
        Other
    }
}
