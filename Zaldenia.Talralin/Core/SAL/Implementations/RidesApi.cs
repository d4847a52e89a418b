/*
 * Fetches, saves and deletes rides, and subscribes to them, through GraphQL queries and mutations.
 * Each ride or ride list returned by a fetch or a save is handed to RideService before it is
 * returned. Delete and subscribe return only booleans and keep nothing. The three public list
 * fetches share one private FetchRides that adds the FetchType.
 */
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Core.GraphQl.SAL;
using Zaldenia.Talralin.Core.SAL.Inputs;
using Zaldenia.Talralin.Core.Services;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Talralin.Server.Shared.SAL.Requests;

namespace Zaldenia.Talralin.Core.SAL.Implementations;

/// <summary>The club's rides on the Talralin server; the rides fetched are kept in RideService.</summary>
public class RidesApi(IGraphQLClient client, RideService rideService) : BaseGraphQlApi(client), IRidesApi
{
    public async Task<DetailedRide> FetchRide(Guid rideId) => Keep(await Query<DetailedRide>("ride", Arguments(new { Id = rideId })));

    public async Task<RideCalendar> FetchRideCalendar(Club club, DateTime month, FilterInput? filter = null)
    {
        // Month is sent as an ISO round-trip date string; a null filter is left out of the
        // arguments.
        var calendar = await Query<RideCalendar>("rideCalendar", Arguments(new { ClubId = club.Id, Month = month, Filter = filter }));
        Keep(calendar.Rides);
        return calendar;
    }

    /// <summary>
    /// Pages default to 25 rides from the start; skip 25 with take 25 gives the second page.
    /// </summary>
    public Task<CollectionSegment<BaseRide>> FetchHistoricRides(Club club, int skip = 0, int take = 25, FilterInput? filter = null) => FetchRides(club, FetchType.History, skip, take, filter);

    public Task<CollectionSegment<BaseRide>> FetchUpcomingRides(Club club, int skip = 0, int take = 25, FilterInput? filter = null) => FetchRides(club, FetchType.Upcoming, skip, take, filter);

    public Task<CollectionSegment<BaseRide>> FetchRides(Club club, int skip = 0, int take = 25, FilterInput? filter = null) => FetchRides(club, FetchType.All, skip, take, filter);

    private async Task<CollectionSegment<BaseRide>> FetchRides(Club club, FetchType type, int skip, int take, FilterInput? filter)
    {
        // Arguments drops a null filter, so the query is then sent without one.
        var rides = await Query<CollectionSegment<BaseRide>>("rides", Arguments(new { ClubId = club.Id, Type = type, Skip = skip, Take = take, Filter = filter }));
        Keep(rides.Items);
        return rides;
    }

    public async Task<BaseRide> SaveRide(AddRideRequest request) => Keep(await Mutate<BaseRide>("saveRide", Arguments(new { Request = request })));

    public Task<bool> DeleteRide(Guid id) => Mutate<bool>("deleteRide", Arguments(new { Id = id }));

    public Task<bool> Subscribe(bool waiver, Guid rideid, ParticipateStatus status, string labelId) =>
        Mutate<bool>("subscribe", Arguments(new { Waiver = waiver, RideId = rideid, Status = status, LabelId = labelId }));

    /// <summary>
    /// Keep returns its argument, so a fetch can pass the ride on in a single expression.
    /// </summary>
    private T Keep<T>(T ride) where T : BaseRide
    {
        rideService.Add(ride);
        return ride;
    }

    private void Keep(BaseRide[] rides) => rideService.Add(rides);
}
