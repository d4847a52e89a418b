using Contracts = Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.BL;

namespace Zaldenia.Core.Services
{
    public class LogService : BaseService, Contracts.ILogService
    {
        public event Contracts.LogEventHandler OnLog;
        public bool IsDebug => LogController.IsDebug;

        public LogService() : base() => LogController.OnLog += LogController_OnLog;
        private void LogController_OnLog(object sender, LogEventArgs e) => OnLog?.Invoke(sender, e);

        public void Log(object sender, object key, object value, LogType type = LogType.Default) => LogController.Log(sender, key, value, type);
    }
}
