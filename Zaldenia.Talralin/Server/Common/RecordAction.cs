/*
 * Actions on records, numbered implicitly from Create 0 up to RideCaptainsRemoved 14, with Display
 * strings on the first eleven members.
 */
using Zaldenia.Core.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum RecordAction
    {
        [Display("create")]
        Create = 0,
        [Display("update")]
        Update,
        [Display("delete")]
        Delete,
        [Display("subscribe")]
        Subscribe,
        [Display("comment")]
        Comment,
        [Display("clubrequest")]
        ClubRequest,
        [Display("grouprequest")]
        GroupRequest,
        [Display("approved")]
        Approved,
        [Display("waitingListApproved")]
        WaitingListApproved,
        [Display("ImagesAdded")]
        ImagesAdded,
        [Display("SingleImageAdded")]
        SingleImageAdded,
        /// <summary>
        /// From here on no Display string is set; ClubCreate is 11, and adding a member above it
        /// shifts every later value.
        /// </summary>
        ClubCreate,
        ClubUpdate,
        RideCaptainsAdded,
        RideCaptainsRemoved,
    }
}
