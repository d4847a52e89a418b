/*
 * One class serves both the Strava and RWGPS interfaces. Each call sends the account type fixed at
 * construction along with its other arguments, so the server picks the linked service to ask.
 * FetchGpxFiles pages through the files with skip and take.
 */
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Core.GraphQl.SAL;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Talralin.Server.Shared.SAL.Responses;

namespace Zaldenia.Talralin.Core.SAL.Implementations;

/// <summary>The GPX files of the member's linked account (Strava or RWGPS) through the Talralin server.</summary>
public class LinkedAccountApi(IGraphQLClient client, LinkedAccountType account) : BaseGraphQlApi(client), IStravaApi, IRWGPSApi
{
    public Task<FetchGpxFileResponse> FetchGpxFileById(string id) => Query<FetchGpxFileResponse>("linkedGpxFile", Arguments(new { Account = account, Id = id }));

    /// <summary>
    /// For example, skip 20 with take 10 asks for the third page of ten files.
    /// </summary>
    public Task<CollectionSegment<GpxFile>> FetchGpxFiles(int skip, int take) => Query<CollectionSegment<GpxFile>>("linkedGpxFiles", Arguments(new { Account = account, Skip = skip, Take = take }));

    public Task<bool> IsAccountLinked() => Query<bool>("isAccountLinked", Arguments(new { Account = account }));
}
