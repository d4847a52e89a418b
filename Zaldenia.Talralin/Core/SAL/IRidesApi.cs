/*
 * Declares ride calls: one detailed ride, a club calendar for a month, three paged lists, save,
 * delete and subscribe.
 */
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Core.SAL.Inputs;
using Zaldenia.Talralin.Server.Shared.SAL.Requests;

namespace Zaldenia.Talralin.Core.SAL;

public interface IRidesApi
{
    Task<DetailedRide> FetchRide(Guid rideId);

    Task<RideCalendar> FetchRideCalendar(Club club, DateTime month, FilterInput? filter = null);

    /// <summary>
    /// The three list calls share one signature. skip defaults to 0, take to 25 and filter to null,
    /// so a call with only a club asks for the first 25 rides with no filter.
    /// </summary>
    Task<CollectionSegment<BaseRide>> FetchHistoricRides(Club club, int skip = 0, int take = 25, FilterInput? filter = null);
    Task<CollectionSegment<BaseRide>> FetchUpcomingRides(Club club, int skip = 0, int take = 25, FilterInput? filter = null);
    Task<CollectionSegment<BaseRide>> FetchRides(Club club, int skip = 0, int take = 25, FilterInput? filter = null);

    Task<BaseRide> SaveRide(AddRideRequest request);

    Task<bool> DeleteRide(Guid id);

    Task<bool> Subscribe(bool waiver, Guid rideid, ParticipateStatus status, string labelId);
}
