/*
 * SignalR message contract; IsDataResponse is marked JsonIgnore for Json.NET, unlike TimeStamp.
 */
using System;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Shared.SAL.SignalR.Contracts
{
    public interface ISignalRMessage
    {
        [JsonIgnore]
        bool IsDataResponse { get; }

        DateTime TimeStamp { get; set; }
    }
}
