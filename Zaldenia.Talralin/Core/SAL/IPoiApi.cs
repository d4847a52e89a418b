/*
 * Declares point-of-interest calls: a preview and a detail fetch by id, a filtered fetch within a
 * map box given by two corner locations, and the list of filters.
 */
using Zaldenia.Talralin.Core.BL.Helpers;
using Zaldenia.Core.BL;
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Core.SAL;

public interface IPoiApi
{
    Task<string> FetchPoiPreview(Guid guid);

    Task<PoiDetailResult> FetchPoiDetail(Guid guid);
    
    Task<Poi[]> FetchPois(Location topRight, Location bottomLeft, PoiFilterInput poiFilterInput);

    Task<PoiFilter[]> FetchPoiFilters();
}
