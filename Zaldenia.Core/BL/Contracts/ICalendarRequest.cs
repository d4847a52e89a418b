/*
 * Calendar entry request with an all-day flag, start and end dates, title, body and location, the
 * date it was added, item and platform identifiers, and its own Save operation.
 */
using System;

namespace Zaldenia.Core.BL.Contracts
{
    public interface ICalendarRequest
    {
        bool AllDay { get; set; }
        string Body { get; set; }
        string CalendarItemUniqueIndentifier { get; set; }
        DateTime DateAdded { get; set; }
        DateTime EndDate { get; set; }
        int Id { get; set; }
        string Location { get; set; }
        string PlatformUniqueIdentifier { get; set; }
        DateTime StartDate { get; set; }
        string Title { get; set; }
        void Save();
    }
}
