/*
 * Relays every entry from the static LogController to OnLog subscribers and to each
 * IAppCenterModule. Log only passes through to LogController, so entries reach listeners by that
 * round trip.
 */
using Contracts = Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.BL;
using Zaldenia.Core.DL.Contracts;

namespace Zaldenia.Core.Services
{
    public class LogService : BaseService, Controllers.Contracts.ILogService
    {
        public event Controllers.Contracts.LogEventHandler OnLog;
        public bool IsDebug => LogController.IsDebug;

        public LogService() : base() => LogController.OnLog += LogController_OnLog;
        private void LogController_OnLog(object sender, LogEventArgs e)
        {
            OnLog?.Invoke(sender, e);
            // Errors are tracked as exceptions, and non-exception values are wrapped as "key:
            // value". Other types become events named by the key; e.g. key "Sync" with value 3
            // gives event "Sync" with Value "3", or no properties when the value is null.
            foreach (var appCenter in Modules.GetModules<IAppCenterModule>())
            {
                if (e.Type == LogType.Error)
                    appCenter.TrackError(e.Value as Exception ?? new Exception($"{e.Key}: {e.Value}"));
                else
                    appCenter.TrackEvent($"{e.Key}", e.Value == null ? null : new Dictionary<string, string> { { "Value", $"{e.Value}" } });
            }
        }

        public void Log(object sender, object key, object value, LogType type = LogType.Default) => LogController.Log(sender, key, value, type);
    }
}
