/*
 * Calendar entry entity with title, body, start and end dates, location and an all-day flag, which
 * persists by handing itself to DataCache.
 */
using System;
using Zaldenia.Core.BL.Contracts;
using static Zaldenia.Core.Modules;

namespace Zaldenia.Core.BL
{
    public class CalendarRequest : IEntity, ICalendarRequest
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public string CalendarItemUniqueIndentifier { get; set; }

        public DateTime DateAdded { get; set; }

        public string PlatformUniqueIdentifier { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public void Save()
        {
            // DataCache comes from the static import of Modules, not from FileBase.AsCache() as
            // the other entities here use.
            DataCache.SaveItem(this);
        }

        public bool AllDay { get; set; }

        public string Location { get; set; }
    }
}
