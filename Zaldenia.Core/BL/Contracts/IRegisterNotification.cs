/*
 * Notification to be scheduled: identifier, title and body, and the date it fires.
 */
using System;

namespace Zaldenia.Core.BL.Contracts
{
    public interface IRegisterNotification
    {
        string Body { get; set; }
        DateTime FireDate { get; set; }
        string Id { get; set; }
        string Title { get; set; }
    }
}
