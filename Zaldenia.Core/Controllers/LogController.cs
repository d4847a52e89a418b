/*
 * Passes log entries to OnLog subscribers only while IsDebug is false; in debug mode every call is
 * dropped. IsDebug can be set only from within this assembly.
 */
using System;
using Zaldenia.Core.BL;
using Zaldenia.Core.Controllers.Contracts;

namespace Zaldenia.Core.Controllers
{
    public static class LogController
    {
        public static bool IsDebug { get; internal set; }

        //Raised when some logs recorded
        public static event LogEventHandler OnLog;


        public static void Log(object sender, object key, object value, LogType type = LogType.Error)
        {
            if (!IsDebug) OnLog?.Invoke(sender, new LogEventArgs { Key = key, Value = value, Type = type });
        }
    }
}
