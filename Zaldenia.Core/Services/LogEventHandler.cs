/*
 * Delegate signature for OnLog subscribers, receiving the sender and entry details.
 */
using Zaldenia.Core.Services.Events;

namespace Zaldenia.Core.Services
{
    public delegate void LogEventHandler(object sender, LogEventArgs e);
}
