/*
 * Repeat intervals whose values equal the number of weeks, with Never as 0.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum RideInterval
    {
        Never = 0,
        OneWeek = 1,
        TwoWeeks = 2,
        FourWeeks = 4,
    }
}
