/*
 * Base message contract with a TimeStamp and an IsDataResponse flag that Newtonsoft.Json ignores.
 */
using Newtonsoft.Json;
using System;

namespace Zaldenia.Core.SignalR.Data
{
    public interface ISignalRMessage
    {
        DateTime TimeStamp { get; set; }

        [JsonIgnore]
        bool IsDataResponse { get; }
    }
}
