/*
 * Declares the member account operations: preferences, feedback, account deletion, profile save,
 * push settings, device notification registration, logout, linked accounts and profile-check
 * status. The GenerateQueries attribute takes BaseGraphQlApi and ITokenHolder as types. Each
 * member is tagged [Mutation], tagged [Ignore], or left untagged, and these attributes are read by
 * whatever processes the interface. The interface itself holds no logic.
 */
using System.Diagnostics.CodeAnalysis;
using Zaldenia.Talralin.Core.SAL.Implementations;
using Zaldenia.Talralin.Core.Services.Contracts;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.GraphQl.Attributes;
using Zaldenia.Talralin.Server.BL.Input;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Talralin.Server.Shared.SAL.Inputs;
using Zaldenia.Talralin.Server.Shared.SAL.Responses;
using Zaldenia.Talralin.Server.SAL.Responses;

namespace Zaldenia.Talralin.Core.SAL;

[GenerateQueries(null, typeof(BaseGraphQlApi), typeof(ITokenHolder))]
public interface IMemberApi
{
    [Ignore]
    Task<MemberPreferences> FetchMemberPreferences();

    [Mutation]
    Task<MemberPreferences> UpdateMemberPreferences(MemberPreferences preferences);

    [Mutation]
    Task<bool> SendUserFeedback(string feedback);

    [Mutation]
    Task<bool> DeleteMember();

    [Mutation]
    Task<Member> SaveMe(SaveMemberInput input);

    Task<PushSettings> FetchPushSettings();

    [Mutation]
    Task<PushSettings> UpdatePushSettings(PushSettings input);

    [Mutation]
    Task<bool> RegisterNotifications(RegisterDeviceInput input);

    [Mutation]
    Task<bool> UnregisterNotifications();

    [Ignore]
    Task<bool> SendTestPush();

    /// <summary>
    /// The full name selects the AccountResponse from Server.SAL.Responses, which is the same type
    /// IAccountDataContainer.Data holds. Both Responses namespaces are imported in this file.
    /// </summary>
    [Ignore]
    Task<Zaldenia.Talralin.Server.SAL.Responses.AccountResponse> FetchData();

    Task<SignalRMessagesResponse> FetchMissingSignalRData();


    [Mutation]
    Task<bool> Logout();

    Task<LinkedAccount[]> FetchLinkedAccounts();

    [Mutation]
    Task<bool> DeauthorizeAccount(string scheme);

    Task<ProfileCheckType[]> FetchProfileCheckStatus(bool hasSeenPreferencesScreen);
}
