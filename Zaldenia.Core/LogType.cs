/*
 * Names the two kinds of log entry: Event (the default) or Screen.
 */
namespace Zaldenia.Core
{
    public enum LogType
    {
        Event = 0,
        Screen = 1
    }
}
