/*
 * Read-only contract exposing a notification hub name and a shared access key.
 */
using Zaldenia.Core.Common.Contracts;

namespace Zaldenia.Core.Controllers.Contracts
{
    public interface IAzureNotificationController
    {
        string HubName { get; }
        string SharedAccessKey { get; }
    }
}
