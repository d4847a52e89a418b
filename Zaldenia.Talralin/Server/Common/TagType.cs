/*
 * Tag kinds with explicit values 0 to 8, so members can be reordered without changing their
 * numbers.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum TagType
    {
        Default = 0,
        Captain = 1,
        PublicRide = 2,
        StartTime = 3,
        AverageSpeed = 4,
        Distance = 5,
        RideType = 6,
        Altitude = 7,
        RideSplit = 8
    }
}
