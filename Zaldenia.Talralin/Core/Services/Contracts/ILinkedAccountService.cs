/*
 * Exposes the same three calls as IStravaApi and IRWGPSApi. The file list comes back as a
 * PagedObservableCollection rather than a CollectionSegment.
 */
using Zaldenia.Core.Common;
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Talralin.Server.Shared.SAL.Responses;

namespace Zaldenia.Talralin.Core.Services.Contracts;

public interface ILinkedAccountService
{
    Task<bool> IsAccountLinked();

    Task<PagedObservableCollection<GpxFile>> FetchGpxFiles(int skip, int take);

    Task<FetchGpxFileResponse> FetchGpxFileById(string id);
}
