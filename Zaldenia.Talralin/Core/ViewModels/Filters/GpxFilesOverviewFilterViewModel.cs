/*
 * Filters GPX files by favourites, public and distance. Every filter sets a field on the server
 * input, and the distance filters also carry a local predicate. CreateFilterInput starts from an
 * empty GpxFilesFilterInput and runs the action of each active filter on it. Any field that no
 * active filter sets stays null and does not filter. The subclasses remove one filter by Id where
 * every file in that library already matches it.
 */
using Zaldenia.Core;
using Zaldenia.Talralin.Core.BL.Helpers;
using Zaldenia.Talralin.Core.SAL.Inputs;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Core.ViewModels.Filters;

/// <summary>The filters of the club's GPX library.</summary>
public class GpxFilesOverviewFilterViewModel : BaseFilterViewModel<GpxFile, GpxFilesFilterInput>
{
    /// <summary>
    /// These Ids are protected so that the subclasses can find and drop the matching filter.
    /// </summary>
    protected const string FavoritesFilter = "favorites", PublicFilter = "public";
    /// <summary>
    /// Distance is in kilometres. Short is below 100 and long is 100 or more, so a file of exactly
    /// 100 counts as long.
    /// </summary>
    private const double LongDistance = 100;

    protected override IEnumerable<FilterItemHelper<GpxFile>> CreateFilters() =>
    [
        new GpxFilterItemHelper(this, FavoritesFilter, "GpxFiles_Filter_Favorites".Translate(), null, input => input.OnlyFavorites = true),
        new GpxFilterItemHelper(this, PublicFilter, "GpxFiles_Filter_Public".Translate(), null, input => input.OnlyPublic = true),
        new GpxFilterItemHelper(this, "short", "GpxFiles_Filter_Short".Translate(), files => files.Where(f => f.Distance < LongDistance), input => input.MaxDistance = LongDistance),
        new GpxFilterItemHelper(this, "long", "GpxFiles_Filter_Long".Translate(), files => files.Where(f => f.Distance >= LongDistance), input => input.MinDistance = LongDistance)
    ];

    public override GpxFilesFilterInput CreateFilterInput()
    {
        var input = new GpxFilesFilterInput();
        // With both short and long active, the input gets MinDistance 100 and MaxDistance 100.
        foreach (var filter in Filters.OfType<GpxFilterItemHelper>().Where(f => f.Active))
            filter.CreateApiFilterAction(input);
        return input;
    }
}

/// <summary>The filters of the public GPX library: all its files are public.</summary>
public class GpxFilesPublicFilterViewModel : GpxFilesOverviewFilterViewModel
{
    /// <summary>
    /// Keeps favourites, short and long.
    /// </summary>
    protected override IEnumerable<FilterItemHelper<GpxFile>> CreateFilters() => base.CreateFilters().Where(f => f.Id != PublicFilter);
}

/// <summary>The filters of the member's favourite GPX files: all of them are favourites.</summary>
public class GpxFilesFavoritesFilterViewModel : GpxFilesOverviewFilterViewModel
{
    protected override IEnumerable<FilterItemHelper<GpxFile>> CreateFilters() => base.CreateFilters().Where(f => f.Id != FavoritesFilter);
}
