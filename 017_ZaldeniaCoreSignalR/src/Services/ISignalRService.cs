namespace Zaldenia.Core.SignalR.Services
{
    public interface ISignalRService
    {
        void MapFunctions();
    }
}
