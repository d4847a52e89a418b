/*
 * Reporting periods; Quarter is 4, placed after All 3, so values do not follow period length.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum Period
    {
        Week = 0,
        Month = 1,
        Year = 2,
        All = 3,
        Quarter = 4
    }
}
