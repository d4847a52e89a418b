/*
 * Ping request message that carries a LastKnownMessageDateTime value.
 */
using System;

namespace Zaldenia.Core.SignalR.Data
{
    public interface IPingRequest : ISignalRMessage
    {
        DateTime LastKnownMessageDateTime { get; set; }
    }
}
