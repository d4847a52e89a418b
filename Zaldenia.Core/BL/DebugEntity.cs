/*
 * Log record entity with two factory methods, one wrapping a plain message and one capturing an
 * exception's message, stack trace and inner exception text, both stamped with local time.
 */
using System;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Common.Contracts;

namespace Zaldenia.Core.BL;

public class DebugEntity : IEntity, IDebugEntity
{
    public string Id { get; set; }
    public string Identifier { get; set; }
    public string SessionIdentifier { get; set; }
    public DateTime TimeStamp { get; set; }
    public string Prefix { get; set; }
    public string Message { get; set; }
    public string SubMessage { get; set; }
    public bool IsException { get; set; }
    public string StackTrace { get; set; }

    /// <summary>
    /// Sets only the message and timestamp, so every other field keeps its default.
    /// </summary>
    public static DebugEntity New(string message) =>
        new() {
            Message = message,
            TimeStamp = DateTime.Now
        };

    /// <summary>
    /// Marks the record as an exception, and SubMessage stays null when there is no inner
    /// exception.
    /// </summary>
    public static DebugEntity New(Exception ex) =>
        new() {
            Message = ex.Message,
            IsException = true,
            Prefix = "{Exception]",
            TimeStamp = DateTime.Now,
            StackTrace = ex.StackTrace,
            SubMessage = ex.InnerException?.ToString()
        };
}
