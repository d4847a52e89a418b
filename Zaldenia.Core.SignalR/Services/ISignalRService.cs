/*
 * Service contract with a MapFunctions setup call and HandleRequest for incoming messages.
 */
using Zaldenia.Core.SignalR.Data;

namespace Zaldenia.Core.SignalR.Services
{
    public interface ISignalRService
    {
        void MapFunctions();

        void HandleRequest(ISignalRMessage message);
    }
}
