/*
 * Declares ride photo calls: list by ride, add in bulk, delete, report, and fetch a share string
 * for one photo. The share fetch also takes the ride's local start time.
 */
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Talralin.Server.Shared.BL.Inputs;

namespace Zaldenia.Talralin.Core.SAL;

public interface IRideImageApi
{
    Task<RideImage[]> FetchRideImages(Guid rideId);
    Task<bool> AddRideImages(RideImagesInput input);
    
    Task<bool> DeleteRideImage(Guid imageId);
    Task<bool> ReportRideImage(Guid imageId);

    Task<string> FetchShareRideImage(Guid imageId, DateTime startTimeLocal);
}
