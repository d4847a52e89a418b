/*
 * Notification entity with an id, title, body and fire date; unlike its sibling entities here, it
 * defines no Save method.
 */
using System;
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Core.BL
{
    public class RegisterNotification : IEntity, IRegisterNotification
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public DateTime FireDate { get; set; }
    }
}
