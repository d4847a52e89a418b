/*
 * Ping reply contract with optional error text, a missed-messages flag and HasError.
 */
namespace Zaldenia.Core.SignalR.Data
{
    public interface IPingResponse : ISignalRMessage
    {
        string? Error { get; set; }
        bool ClientMissedMessages { get; set; }

        bool HasError { get; }
    }
}
