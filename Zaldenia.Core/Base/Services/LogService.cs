/*
 * Wraps the static LogController as an injectable service. Log calls are passed straight to it,
 * and its static OnLog events are re-raised as this instance's OnLog.
 */
using Zaldenia.Core.Contracts;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;

namespace Zaldenia.Core.Base.Services
{
    public class LogService : BaseService, ILogService
    {
        public event LogEventHandler OnLog;

        public bool IsDebug => LogController.IsDebug;

        public LogService()
        {
            // The static event keeps a reference to every instance created, and nothing here
            // unsubscribes.
            LogController.OnLog += LogController_OnLog;
        }

        void LogController_OnLog(object sender, LogEventArgs e)
        {
            OnLog?.Invoke(sender, e);
        }

        public void Log(object sender, object key, object value, LogType type = LogType.Log)
        {
            LogController.Log(sender, key, value, type);
        }
    }
}
