/*
 * Logging contract: Log takes a sender, key and value with a LogType defaulting to Event, and
 * OnLog lets listeners subscribe.
 */
using Zaldenia.Core.Common.Contracts;
using Zaldenia.Core.BL;
using Zaldenia.Core.Common;

namespace Zaldenia.Core.Controllers.Contracts
{
    public delegate void LogEventHandler(object sender, LogEventArgs e);

    public interface ILogService
    {
        event LogEventHandler OnLog;
        bool IsDebug { get; }
        void Log(object sender, object key, object value, LogType type = LogType.Event);
    }
}
