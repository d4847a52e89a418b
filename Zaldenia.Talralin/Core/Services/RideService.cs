using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Core.Services;

/// <summary>The rides the app has fetched through IRidesApi: each copy follows the hub's updates.</summary>
public class RideService
{
    /// <summary>
    /// Several copies of one ride can be held, one per fetch; each update must reach all of them.
    /// </summary>
    private readonly List<BaseRide> _rides = [];

    public void Add(params BaseRide[] rides)
    {
        lock (_rides)
            _rides.AddRange(rides);
    }

    public List<BaseRide> GetMatchingRides(Guid rideId)
    {
        lock (_rides)
            return _rides.Where(r => Guid.TryParse(r.Id, out var id) && id == rideId).ToList();
    }
}
