/*
 * Describes one Android notification as mutable properties: its text, appearance, grouping, the
 * activity type to show, pending-intent flags, date, payload data and channel.
 */
using System;
using System.Collections.Generic;
using Android.App;

namespace Zaldenia.Android.Modules.Notifications.Abstractions
{
    public interface INotification
    {
        string Title { get; set; }
        string Description { get; set; }

        /// <summary>
        /// The color and both icons are plain ints, not Android objects.
        /// </summary>
        int Color { get; set; }

        bool GroupSummary { get; set; }
        string Group { get; set; }

        bool AutoCancel { get; set; }

        int SmallIcon { get; set; }

        int LargeIcon { get; set; }

        /// <summary>
        /// Holds a runtime Type rather than an instance.
        /// </summary>
        Type ShowClass { get; set; }

        int NotificationId { get; set; }

        PendingIntentFlags PendingIntentFlags { get; set; }

        DateTime Date { get; set; }

        /// <summary>
        /// The key/value payload uses strings for both keys and values.
        /// </summary>
        Dictionary<string, string> Data { get; set; }

        string Id { get; set; }

        string ChannelId { get; set; }
        string ChannelName { get; set; }
    }
}
