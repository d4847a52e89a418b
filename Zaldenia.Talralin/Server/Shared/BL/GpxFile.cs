using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Core.GraphQl.BL.Contracts;

namespace Zaldenia.Talralin.Server.Shared.BL;

/// <summary>A route file (GPX), from the club's library or a linked account.</summary>
public class GpxFile : IQlEntity
{
    /// <summary>
    /// The GPX text is not here; FetchGpxFileResponse carries it beside this.
    /// </summary>
    [Queryable] public string Id { get; set; }
    [Queryable] public string Name { get; set; }
    /// <summary>Length in kilometres.</summary>
    [Queryable] public double Distance { get; set; }
}
