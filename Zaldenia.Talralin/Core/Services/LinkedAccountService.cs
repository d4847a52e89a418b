/*
 * Gives one paging API over either a Strava or an RWGPS account, so callers never branch on the
 * account type. Each public constructor takes the API's three methods as delegates and passes them
 * to the private one. FetchGpxFiles fetches the first page straight away and returns a
 * PagedObservableCollection. That collection calls back with a 1-based page number, and the
 * callback turns it into a skip offset. FetchPage turns the API's CollectionSegment into the
 * IPaginationResponse the collection reads.
 */
using System.Collections;
using Zaldenia.Core.Common;
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Talralin.Core.SAL;
using Zaldenia.Talralin.Core.Services.Contracts;
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Talralin.Server.Shared.SAL.Responses;

namespace Zaldenia.Talralin.Core.Services;

/// <summary>A linked account's GPX library (Strava or RWGPS), page by page.</summary>
public class LinkedAccountService : ILinkedAccountService
{
    private readonly Func<Task<bool>> _isAccountLinked;
    private readonly Func<int, int, Task<CollectionSegment<GpxFile>>> _fetchGpxFiles;
    private readonly Func<string, Task<FetchGpxFileResponse>> _fetchGpxFileById;

    public LinkedAccountService(IStravaApi api) : this(api.IsAccountLinked, api.FetchGpxFiles, api.FetchGpxFileById)
    {
    }

    public LinkedAccountService(IRWGPSApi api) : this(api.IsAccountLinked, api.FetchGpxFiles, api.FetchGpxFileById)
    {
    }

    /// <summary>
    /// Both public constructors end here with bound method groups, so later calls go straight to
    /// the wrapped API.
    /// </summary>
    private LinkedAccountService(Func<Task<bool>> isAccountLinked, Func<int, int, Task<CollectionSegment<GpxFile>>> fetchGpxFiles, Func<string, Task<FetchGpxFileResponse>> fetchGpxFileById)
    {
        _isAccountLinked = isAccountLinked;
        _fetchGpxFiles = fetchGpxFiles;
        _fetchGpxFileById = fetchGpxFileById;
    }

    public Task<bool> IsAccountLinked() => _isAccountLinked();

    /// <summary>The page of files from skip on; the list loads the following pages of the same size.</summary>
    public async Task<PagedObservableCollection<GpxFile>> FetchGpxFiles(int skip, int take) =>
        new(await FetchPage(skip, take), async page => await FetchPage((page - 1) * take, take));

    public Task<FetchGpxFileResponse> FetchGpxFileById(string id) => _fetchGpxFileById(id);

    /// <summary>
    /// take must be non-zero, since it divides. CurrentPage is skip / take + 1, so skip 40 with
    /// take 20 gives page 3. TotalPages rounds up: 45 files make (45 + 19) / 20 = 3 pages, and 0
    /// files make 0 pages.
    /// </summary>
    private async Task<IPaginationResponse> FetchPage(int skip, int take)
    {
        var segment = await _fetchGpxFiles(skip, take);
        return new GpxFilesPage(segment.Items, skip / take + 1, (segment.TotalCount + take - 1) / take);
    }

    private record GpxFilesPage(IEnumerable Items, int CurrentPage, int TotalPages) : IPaginationResponse;
}
