/*
 * Wind speed unit choice, Beaufort 0 or MeterPerSecond 1.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum WindForceType
    {
        Beaufort = 0,
        MeterPerSecond = 1,
    }
}
