namespace Zaldenia.Talralin.Core.SAL.Inputs;

/// <summary>Filters on the server's ride lists.</summary>
public class FilterInput;

/// <summary>Filters on the server's GPX file lists; a value left null does not filter.</summary>
public class GpxFilesFilterInput
{
    /// <summary>
    /// A null bound leaves that side of the range open.
    /// </summary>
    public bool? OnlyFavorites { get; set; }
    public bool? OnlyPublic { get; set; }
    public double? MinDistance { get; set; }
    public double? MaxDistance { get; set; }
}
