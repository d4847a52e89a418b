using Zaldenia.Core.SignalR.Services;
using Zaldenia.Talralin.Server.Shared.SAL.SignalR.Requests;

namespace Zaldenia.Talralin.Core.Services;

/// <summary>The app's connection to the Talralin hub.</summary>
public class SignalRService : BaseSignalRService<PingRequest, PingResponse, FetchLastRequestsResponse>;
