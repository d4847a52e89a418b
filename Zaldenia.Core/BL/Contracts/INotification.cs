/*
 * Notification with identifier, title and body, plus a string-keyed dictionary of extra data.
 */
using System.Collections.Generic;

namespace Zaldenia.Core.BL.Contracts
{
    public interface INotification
    {
        string Id { get; set; }
        string Title { get; set; }
        string Body { get; set; }
        Dictionary<string, string> Data { get; set; }
    }
}
