/*
 * Linked external account kinds; after Unknown the values are implicit, Strava 1 and RWGPS 2, each
 * tagged with a Display key.
 */
using Zaldenia.Core.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum LinkedAccountType
    {
        [Display("LinkedAccountType_Unknown")]
        Unknown = 0,
        [Display("LinkedAccountType_Strava")]
        Strava,
        [Display("LinkedAccountType_RWGPS")]
        RWGPS
    }
}
