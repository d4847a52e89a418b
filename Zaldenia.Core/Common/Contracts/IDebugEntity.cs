/*
 * Describes one debug record: identifiers, timestamp, prefix, message and sub-message, plus an
 * exception flag and stack trace.
 */
using System;

namespace Zaldenia.Core.Common.Contracts
{
    public interface IDebugEntity
    {
        string Identifier { get; set; }
        string SessionIdentifier { get; set; }
        DateTime TimeStamp { get; set; }
        string Prefix { get; set; }
        string Message { get; set; }
        string SubMessage { get; set; }
        bool IsException { get; set; }
        string StackTrace { get; set; }
    }
}
