/*
 * Recurrence choices; All is 9 rather than 2, and members are declared out of numeric order.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum RideRecurring
    {
        All = 9,
        ThisAndFuture = 1,
        OnlyCurrent = 0,
    }
}
