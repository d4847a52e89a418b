/*
 * Declares linked-account GPX calls: a paged file list, one file by id, and the link status. These
 * are the same three members IStravaApi has.
 */
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Talralin.Server.Shared.SAL.Responses;

namespace Zaldenia.Talralin.Core.SAL;

public interface IRWGPSApi
{
    Task<FetchGpxFileResponse> FetchGpxFileById(string id);

    Task<CollectionSegment<GpxFile>> FetchGpxFiles(int skip, int take);

    Task<bool> IsAccountLinked();
}
