/*
 * Severity levels Info through Critical are numbered 0 to 3, with Default as 4.
 */
namespace Zaldenia.Core.Common
{
    public enum LogLevel
    {
        Info = 0,
        Warning = 1,
        Error = 2,
        Critical = 3,
        Default = 4
    }
}
