/*
 * Fetches the notices and reports a click on one notice button by id.
 */
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Core.SAL;

public interface INoticeApi
{
    Task<Notice[]> FetchNotices();
    Task<bool> OnNoticeClicked(Guid noticeButtonId);
}
