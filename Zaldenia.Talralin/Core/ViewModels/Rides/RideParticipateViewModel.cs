/*
 * Lets the signed-in member set their part in a ride. Choices starts as yes, no and interested. In
 * a split ride, choosing yes or interested replaces Choices with one command per group. Subscribe
 * sends the choice to the server. On success it builds the same message type the hub sends about
 * participation and hands it to ParticipateService without waiting for the hub, then closes.
 */
using Newtonsoft.Json;
using Zaldenia.Core;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Commands;
using Zaldenia.Talralin.Core.Common;
using Zaldenia.Talralin.Core.SAL;
using Zaldenia.Talralin.Core.Services;
using Zaldenia.Talralin.Core.Services.Contracts;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Talralin.Server.Shared.SAL.SignalR.Requests;

namespace Zaldenia.Talralin.Core.ViewModels.Rides;

/// <summary>
/// How the signed-in member takes part in a ride: yes, no or interested; the waiver where the ride asks for it, the group in a split ride.
/// The choice goes to the server, and the ride shows it.
/// </summary>
public class RideParticipateViewModel : AppViewModel
{
    private readonly BaseRide _ride;
    private readonly IRidesApi _ridesApi;
    private readonly ParticipateService _participateService;
    private ZaldeniaCommand[] _choices;
    private bool _acceptWaiver;

    public RideParticipateViewModel(BaseRide ride, IRidesApi ridesApi, ParticipateService participateService)
    {
        _ride = ride;
        _ridesApi = ridesApi;
        _participateService = participateService;
        Title = ride.Title;
        Choices = new[] { ParticipateStatus.Yes, ParticipateStatus.No, ParticipateStatus.Interested }
            .Select(status => new ZaldeniaCommand(p => Choose(status)) { Text = status.ToDisplayText() }).ToArray();
    }

    /// <summary>
    /// Read from the ride. AcceptWaiver is sent on every subscribe, whether or not the ride enables
    /// the waiver.
    /// </summary>
    public bool IsWaiverEnabled => _ride.IsWaiverEnabled;

    public bool AcceptWaiver
    {
        get => _acceptWaiver;
        set
        {
            _acceptWaiver = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>The statuses to choose from; in a split ride, after yes or interested, its groups.</summary>
    public ZaldeniaCommand[] Choices
    {
        get => _choices;
        private set
        {
            _choices = value;
            RaisePropertyChanged();
        }
    }

    private void Choose(ParticipateStatus status)
    {
        // In a split ride, choosing Interested makes one command per label, each subscribing as
        // Interested with that label. Choosing No skips the groups and sends a null label.
        if (_ride.RideSplitGroupId.HasValue && status != ParticipateStatus.No)
            Choices = _ride.RideSplitLabels.Select(label => new ZaldeniaCommand(p => Subscribe(status, label)) { Text = label.Title }).ToArray();
        else
            Subscribe(status, null);
    }

    /// <summary>
    /// This is async void with no caller to await it. The catch passes any failure to
    /// Utils.TrackError and leaves the dialog open.
    /// </summary>
    private async void Subscribe(ParticipateStatus status, RideSplitLabel label)
    {
        try
        {
            // Guid.Parse throws on an Id that is not a GUID, and the catch takes that. If the
            // server answers false, nothing local changes and the dialog stays open.
            if (!await _ridesApi.Subscribe(AcceptWaiver, Guid.Parse(_ride.Id), status, label?.Id))
                return;

            // A JSON round trip makes a RideMember out of the account's Member by matching
            // property names such as Id, FirstName and LastName. Status and label are then set
            // from this choice.
            var member = JsonConvert.DeserializeObject<RideMember>(JsonConvert.SerializeObject(GetService<IAccountDataContainer>().Data.Member));
            member.Status = status;
            member.ParticipateLabel = label;
            // The count drops by one if the member was Yes and rises by one if they are now Yes.
            // With 10 participants, going from Yes to No gives 9, from Interested to Yes gives 11,
            // and from Yes to Yes stays 10.
            var wasParticipating = _ride.ParticipateStatus == ParticipateStatus.Yes ? 1 : 0;
            _participateService.OnRideSubscription(new OnRideSubscriptionRequest
            {
                RideId = Guid.Parse(_ride.Id),
                Status = status,
                ParticipantCount = _ride.ParticipantsCount - wasParticipating + (status == ParticipateStatus.Yes ? 1 : 0),
                TimeStampUtc = DateTime.UtcNow,
                TimeStamp = DateTime.Now,
                Member = member
            });
            // The dialog closes only once the server has accepted the choice and the message has
            // been handed on.
            await NavigationService.Close(this);
        }
        catch (Exception e)
        {
            Utils.TrackError(e);
        }
    }

    #region Translations

    [Translate("Rides_Participate_Waiver")]
    public string T_Waiver { get; private set; }

    #endregion
}
