/*
 * Returned by FetchGpxFileById through LinkedAccountService: the file's listing data, plus Gpx,
 * its content as text.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL.Contracts;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Server.Shared.SAL.Responses;

/// <summary>A GPX file with its content.</summary>
public class FetchGpxFileResponse : IQlEntity
{
    [Queryable] public GpxFile GpxFile { get; set; }
    [Queryable] public string Gpx { get; set; }
}
