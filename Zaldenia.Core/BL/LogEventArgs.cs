/*
 * Defines log categories and event arguments that carry an untyped key and value with a category.
 */
using System;

namespace Zaldenia.Core.BL;

public enum LogType
{
    Event = 0,
    Screen = 1,
    Default = 2,
    Error = 3,
    NeedsDisplay = 4
}
public class LogEventArgs : EventArgs
{
    public object Key { get; set; }
    public object Value { get; set; }
    public LogType Type { get; set; }
}
