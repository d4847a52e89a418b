using System;

namespace Zaldenia.Core.BL;

public enum LogType
{
    Event = 0,
    Screen = 1
}
public class LogEventArgs : EventArgs
{
    public object Key { get; set; }
    public object Value { get; set; }
    public LogType Type { get; set; }
}
