/*
 * Keeps ride participation in step between SignalR messages, user actions and the rides shown in
 * the app. Incoming OnRideSubscriptionRequest messages, whether mapped through SignalR or passed
 * to HandleRequest, reach OnRideSubscription. That method updates status, counts and participant
 * lists of the matching rides on the main thread, then posts a data update. User actions start at
 * RideParticipateCommand: a full ride with a group limit gets a waiting-list dialog, otherwise a
 * participate view is opened. DoParticipate sends the subscription through RidesApi and, on
 * success, feeds a locally built request back into OnRideSubscription so local state changes at
 * once. Commands are created when translations are initialized, so their Text comes from the T_
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zaldenia.Core;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.BL.List;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Interactions;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Contracts;
using Zaldenia.Core.SignalR.Data;
using Zaldenia.Core.SignalR.Services;
using Zaldenia.Talralin.Core.BL.Helpers;
using Zaldenia.Talralin.Core.Commands;
using Zaldenia.Talralin.Core.Common;
using Zaldenia.Talralin.Core.DAL;
using Zaldenia.Talralin.Core.Services.Contracts;
using Zaldenia.Talralin.Core.UI;
using Zaldenia.Talralin.Core.ViewModels;
using Zaldenia.Talralin.Core.ViewModels.Rides;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.SAL.Responses;
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Talralin.Server.Shared.SAL.SignalR.Requests;
using MvvmCross;
using Zaldenia.Talralin.Core.SAL;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;

namespace Zaldenia.Talralin.Core.Services;

[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
public class ParticipateService : BaseService, ISignalRService
{
	/// <summary>
	/// Read from IAccountDataContainer on each access; Data.Member is the signed-in member that
	/// incoming requests are compared with.
	/// </summary>
	private AccountResponse Data
	{
		get { return GetService<IAccountDataContainer>().Data; }
	}

	private SignalRService SignalRService { get { return GetService<SignalRService>(); } }

	private IZaldeniaNavigationService NavigationService { get; }
	private RideService RideService { get; }
	private IRidesApi RidesApi { get { return GetService<IRidesApi>(); } }

	public ParticipateService(RideService rideService, IZaldeniaNavigationService navigationService)
	{
		SignalRService.RegisterService(this);
		RideService = rideService;
		NavigationService = navigationService;
	}

	protected override void OnTranslationsInitialized()
	{
		base.OnTranslationsInitialized();
		// CreateCommands calls SetTranslations again before building, so command texts are set
		// even when it is called on its own.
		CreateCommands();
	}

	public void MapFunctions()
	{
		// nameof yields the literal "OnRideSubscription", the method name under which the handler
		// is mapped.
		SignalRService.MapFunction<OnRideSubscriptionRequest>(nameof(OnRideSubscription), OnRideSubscription);
	}

	public void HandleRequest(ISignalRMessage message)
	{
		// Only OnRideSubscriptionRequest is handled; any other message type is ignored.
		switch (message)
		{
			case OnRideSubscriptionRequest onRideSubscriptionRequest:
				OnRideSubscription(onRideSubscriptionRequest);
				break;
		}
	}

	public void OnRideSubscription(OnRideSubscriptionRequest request)
	{
		try
		{
			Console.WriteLine($"{request.Member.FirstName} - {request.Member.Status} {request.Member.ParticipateLabel?.Title}");

			// Runs before any ride lookup, so the response is reported even when no ride matches.
			SignalRService.OnResponseReceived(request);
			var matchingRides = RideService.GetMatchingRides(request.RideId);
			// An early return here still reaches the finally block, which posts the data update.
			if (!matchingRides.Any()) return;

			// Every ride and list change runs in this queued callback, so an exception thrown
			// inside it happens later and is not caught by the surrounding try/catch.
			MainThread.BeginInvokeOnMainThread(() =>
			{
				// Only when the message concerns the signed-in member does the ride's own
				// ParticipateStatus change; counts and lists change for any member.
				if (request.Member.Id == Data.Member.Id)
				{
					matchingRides.ForEach(i => { i.ParticipateStatus = request.Status; i.RaisePropertyChanged(nameof(BaseRide.UserIsParticipating)); });
				}

				matchingRides.ForEach(i => i.ParticipantsCount = request.ParticipantCount);

				if (request.Status != ParticipateStatus.No)
				{
					matchingRides.ForEach(r =>
					{
						switch (r)
						{
							// Cases are tested in order, so a DetailedRide takes this branch and
							// never the BaseRide one.
							case DetailedRide d:
								// Put newly added participant in the list
								foreach (var p in d.Participants.Where(p => p.Id.Equals(request.Member.Id, StringComparison.OrdinalIgnoreCase)).ToArray())
								{
									// Removing existing entries (ids compared ignoring case) first
									// makes a status change move the member instead of adding a
									// second entry.
									d.Participants.Remove(p);
								}

								d.ParticipantsCount = request.ParticipantCount;
								// The ordering by first name, then last name, is handed to
								// GetInsertIndex to pick the position.
								var insertIndex = d.Participants.GetInsertIndex(request.Member, members => members.OrderBy(i => i.FirstName).ThenBy(i => i.LastName));
								// Status is written onto the incoming member object, which is the
								// same instance inserted into the list.
								request.Member.Status = request.Status;
								d.Participants.Insert(insertIndex, request.Member);
								break;
							case BaseRide baseRide:
								// For plain rides only Yes adds the member, at the front and only
								// if no entry has the same id (exact comparison); any other non-No
								// status, such as Waiting, removes them.
								if (request.Status == ParticipateStatus.Yes)
								{
									if (baseRide.Participants.All(p => p.Id != request.Member.Id))
									{
										baseRide.Participants.Insert(0, request.Member);
									}
								}
								else
								{
									foreach (var participant in baseRide.Participants.Where(p => p.Id.Equals(request.Member.Id, StringComparison.OrdinalIgnoreCase)).ToArray())
									{
										baseRide.Participants.Remove(participant);
									}
								}
								break;
						}
					});
				}
				else
				{
					// Remove removed participant from the list
					matchingRides.ForEach(r =>
					{
						// Ids are compared exactly here, unlike the case-insensitive match used
						// for DetailedRide.
						var removedParticipants = r.Participants.Where(p => p.Id == request.Member.Id).ToArray();
						if (removedParticipants.Any())
						{
							foreach (var participant in removedParticipants)
							{
								r.Participants.Remove(participant);
							}
						}

						foreach (var participant in r.Participants.Where(p => p.Id == request.Member.Id).ToArray())
						{
							r.ParticipantsCount = request.ParticipantCount;
							r.Participants.Remove(participant);
						}
					});
				}

				// Raised once per matching ride after all list and count changes are made.
				matchingRides.ForEach(r => r.RaisePropertyChanged(nameof(BaseRide.ParticipantsCount)));
			});
		}
		catch (Exception e)
		{
			// Errors are tracked and not rethrown, so the caller never sees them.
			Utils.TrackError(e);
		}
		finally
		{
			// In finally, so a data update is posted on every call, including early return and
			// error, after the ride-update callback was posted.
			MainThread.BeginInvokeOnMainThread(() =>
			{
				SignalRService.InvokeDataUpdate(this, request);
			});
		}
	}

	/// <summary>
	/// The public entry point for the UI; the private commands below are only reached through
	/// dialog menu items.
	/// </summary>
	public ZaldeniaCommand RideParticipateCommand { get; private set; }
	private ZaldeniaCommand C_Participate { get; set; }
	private ZaldeniaCommand C_AddToWaitingList { get; set; }
	private ZaldeniaCommand C_RemoveFromWaitingList { get; set; }

	public void CreateCommands()
	{
		this.SetTranslations();
		
		// The name is built from the runtime type, e.g. "ParticipateService_RideParticipate".
		RideParticipateCommand = new Command(() => GetType()!.Name + "_RideParticipate", CanDoRideParticipate, DoRideParticipate)
		{
			Text = T_Change,
			Type = ButtonType.Underlined
		};

		// No Text is set because the menu items using it carry their own Title.
		C_Participate = new Command(() => GetType()!.Name + "_Participate", DoParticipate);
		C_AddToWaitingList = new Command(() => GetType()!.Name + "_AddToWaitingList", DoAddToWaitingList)
		{
			Text = T_ParticipateWaitingList,
			Icon = Images.IconParticipateWaitingListRounded
		};
		
		C_RemoveFromWaitingList = new Command(() => GetType()!.Name + "_RemoveFromWaitingList", DoRemoveFromWaitingList)
		{
			Text = T_ParticipateRemoveWaitingList,
			Icon = Images.IconParticipateNoRounded
		};
	}

	/// <summary>
	/// Disabled for any parameter that is not a ride, and for rides in the past.
	/// </summary>
	private bool CanDoRideParticipate(object param)
	{
		if (param is not BaseRide ride) return false;
		return !ride.IsInPast;
	}

	private void DoRideParticipate(object param)
	{
		if (param is not BaseRide ride) return;

		// All three conditions must hold; e.g. a user already participating in a full ride still
		// reaches the participate screen.
		if (ride.UserIsParticipating == false && ride.LimitGroupSize && ride.MaxGroupSizeExceeded)
		{
			// A user already waiting is offered removal, anyone else is offered to join the
			// waiting list.
			var isWaitingList = ride.ParticipateStatus == ParticipateStatus.Waiting;
			ViewService.RaiseActionDialog(ride.Title, new IListItem[] {
				new HtmlListItem
				{
					DisplayHtml = AppData.GenerateHtml(this, "DetailTemplate.html", string.Empty, T_ParticipateMaxExceeded)
				},
				isWaitingList ? new MenuItem(C_RemoveFromWaitingList, ride) : new MenuItem(C_AddToWaitingList, ride) });
			return;
		}

		NavigationService.Navigate(new RideParticipateViewModel(ride, RidesApi, this));
	}
	
	private void DoAddToWaitingList(object param)
	{
		if (param is not BaseRide ride) return;
		// A two-item tuple leaves labelId null in DoParticipate, so split rides still get the
		// label dialog.
		DoParticipate(new Tuple<BaseRide, ParticipateStatus>(ride, ParticipateStatus.Waiting));
	}
	
	private void DoRemoveFromWaitingList(object param)
	{
		if (param is not BaseRide ride) return;
		DoParticipate(new Tuple<BaseRide, ParticipateStatus>(ride, ParticipateStatus.No));
	}

	[Obsolete]
	private void DoParticipate(object param)
	{
		ParticipateStatus status;
		BaseRide ride = null;
		string labelId = null;
		// Only a two-item or three-item tuple is accepted; anything else returns without doing
		// anything.
		switch (param)
		{
			case Tuple<BaseRide, ParticipateStatus> data:
				ride = data.Item1;
				status = data.Item2;
				break;
			case Tuple<BaseRide, ParticipateStatus, string> data:
				ride = data.Item1;
				status = data.Item2;
				labelId = data.Item3;
				break;
			default:
				return;
		}

		// A split ride with no label chosen and a status other than No opens one menu item per
		// split label; each item calls C_Participate with a three-item tuple, which comes back
		// here with a label and skips this branch.
		if (labelId == null && ride!.RideSplitGroupId.HasValue && status != ParticipateStatus.No)
		{
			var menuItems = ride.RideSplitLabels.Select(i => new MenuItem
			{
				Title = i.Title,
				Command = C_Participate,
				Parameter = new Tuple<BaseRide, ParticipateStatus, string>(ride, status, i.Id)
			}).ToArray();

			ViewService.RaiseActionDialog(ride.Title, menuItems);
			return;
		}

		// Subscribe runs on a pool thread, and the continuation updates local state only after it
		// finishes.
		Task.Run(() => RidesApi.Subscribe(ride.IsWaiverEnabled, Guid.Parse(ride.Id), status, labelId).ContinueWith(task =>
		{
			// Requires a non-faulted task returning true and an actual status change; a false
			// result or a fault leaves local state untouched.
			if (task is { IsFaulted: false, Result: true } && ride.ParticipateStatus != status)
			{
				// The JSON round trip builds a new RideMember, so setting Status and the label
				// does not change Data.Member.
				var member = JsonConvert.DeserializeObject<RideMember>(JsonConvert.SerializeObject(Data.Member));
				member.Status = status;
				// Null when no label was chosen or none has that id.
				member.ParticipateLabel = ride.RideSplitLabels.FirstOrDefault(i => i.Id == labelId);
				// Count example: a ride with 10 participants and a waiting user choosing Yes gives
				// 10+1-0 = 11; a participating user choosing No gives 10+0-1 = 9.
				OnRideSubscription(new OnRideSubscriptionRequest
				{
					RideId = Guid.Parse(ride.Id),
					Status = status,
					ParticipantCount = ride.ParticipantsCount + (status == ParticipateStatus.Yes ? 1 : 0) - (ride.ParticipateStatus == ParticipateStatus.Yes ? 1 : 0),
					TimeStampUtc = DateTime.UtcNow,
					TimeStamp = DateTime.Now,
					Member = member
				});
			}
		}));
	}

	#region Translations

	/// <summary>
	/// These texts are read when CreateCommands builds the commands and the dialog.
	/// </summary>
	[Translate("Rides_Participate_Change")]
	public string T_Change { get; private set; }

	[Translate("Rides_Participate_MaxExceeded")]
	public string T_ParticipateMaxExceeded { get; private set; }
	
	[Translate("Rides_Participate_WaitingList")]
	public string T_ParticipateWaitingList { get; private set; }
	
	[Translate("Rides_Participate_RemoveWaitingList")]
	public string T_ParticipateRemoveWaitingList { get; private set; }

	#endregion
}
