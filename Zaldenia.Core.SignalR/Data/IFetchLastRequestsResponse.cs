/*
 * Message contract that carries an array of string pairs in Messages.
 */
using System;

namespace Zaldenia.Core.SignalR.Data
{
    public interface IFetchLastRequestsResponse : ISignalRMessage
    {
        Tuple<string, string>[] Messages { get; set; }
    }
}
