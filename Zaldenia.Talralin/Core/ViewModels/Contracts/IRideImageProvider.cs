/*
 * Handles ride image added and deleted requests, each as an awaitable Task. Unlike most view model
 * contracts here, it does not extend IMvxViewModel.
 */
using Zaldenia.Talralin.Server.Shared.SAL.SignalR.Requests;

namespace Zaldenia.Talralin.Core.ViewModels.Contracts;

public interface IRideImageProvider
{
    Task OnRideImageAdded(OnRideImageAddedRequest request);
    Task OnRideImageDeleted(OnRideImageDeletedRequest request);
}
