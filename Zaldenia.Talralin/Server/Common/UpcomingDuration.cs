/*
 * Look-ahead windows from Tomorrow 0 to Next3Months 3.
 */
using Zaldenia.Core.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum UpcomingDuration
    {
        /// <summary>
        /// Display keys count from 1 while values count from 0, so key UpcomingDuration_1 belongs
        /// to value 0.
        /// </summary>
        [Display("UpcomingDuration_1")]
        Tomorrow = 0,
        [Display("UpcomingDuration_2")]
        NextWeek = 1,
        [Display("UpcomingDuration_3")]
        NextMonth = 2,
        [Display("UpcomingDuration_4")]
        Next3Months = 3,
    }
}
