/*
 * Participation answers, each tagged with a Display key; Yes is set to 1 and the members after it
 * count on implicitly.
 */
using Zaldenia.Core.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum ParticipateStatus
    {
        [Display("Common_ParticipateStatus_Unknown")]
        Unknown = 0,
        [Display("Common_ParticipateStatus_Yes")]
        Yes = 1,
        /// <summary>
        /// Implicit values: No 2, Interested 3, Waiting 4; inserting a member above them shifts
        /// these numbers.
        /// </summary>
        [Display("Common_ParticipateStatus_No")]
        No,
        [Display("Common_ParticipateStatus_Interested")]
        Interested,
        [Display("Common_ParticipateStatus_Waiting")]
        Waiting,
    }
}
