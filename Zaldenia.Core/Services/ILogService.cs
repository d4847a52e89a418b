/*
 * Logging contract: callers send sender, key, value and kind to Log; listeners subscribe to OnLog;
 * IsDebug exposes a flag.
 */
using Zaldenia.Core.Services.Events;

namespace Zaldenia.Core.Services
{
    public interface ILogService
    {
        event LogEventHandler OnLog;

        bool IsDebug { get; }

        void Log(object sender, object key, object value, LogType type = LogType.Event);
    }
}
