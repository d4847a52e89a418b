/*
 * An MvvmCross view model that looks up a local ride by a string id and may return null. It also
 * has awaitable handlers for ride create, update and delete requests. The id here is a string,
 * while the ride API takes Guid ids.
 */
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Talralin.Server.Shared.SAL.SignalR.Requests;
using MvvmCross.ViewModels;

namespace Zaldenia.Talralin.Core.ViewModels.Rides.Contracts;

public interface IRideProviderViewModel : IMvxViewModel
{
    BaseRide? GetLocalRide(string rideId);
    Task OnCreateRide(OnCreateRideRequest request);
    Task OnUpdateRide(OnUpdatedRideRequest request);
    Task OnDeleteRide(OnDeleteRideRequest request);
}
