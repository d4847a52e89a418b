/*
 * Holds one log entry for OnLog subscribers: an untyped key and value plus its kind.
 */
using System;

namespace Zaldenia.Core.Services.Events
{
    public class LogEventArgs : EventArgs
    {
        public object Key { get; set; }
        public object Value { get; set; }
        public LogType Type { get; set; }
    }
}
