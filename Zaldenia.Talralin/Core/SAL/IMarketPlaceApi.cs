/*
 * Declares the marketplace calls for parcels: a paged list for an optional club and one
 * advertisement type, fetch by id, save from a ParcelRequest, and delete.
 */
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.Shared.SAL.Requests;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Core.SAL;

public interface IMarketPlaceApi
{
    /// <summary>
    /// clubId may be null; skip and take pick the page, which comes back as a CollectionSegment of
    /// Parcel.
    /// </summary>
    Task<CollectionSegment<Parcel>> FetchMarketPlaceItems(Guid? clubId, AdvertisementType type, int skip, int take);

    Task<Parcel> FetchMarketPlaceItem(Guid itemId);

    Task<Parcel> SaveMarketplaceItem(ParcelRequest request);

    Task<bool> DeleteMarketPlaceItem(Guid itemId);
}
