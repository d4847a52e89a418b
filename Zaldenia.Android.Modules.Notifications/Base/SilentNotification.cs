/*
 * Wraps the merged message data when no usable title or body arrives, or no template is stored; it
 * goes to the controller instead of being shown.
 */
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Android.Modules.Notifications.Base
{
    public class SilentNotification: INotification
    {
        public string Id { get; set; }
        public string? Title { get; set; }
        public string? Body { get; set; }
        public Dictionary<string, string>? Data { get; set; }

        public SilentNotification(Dictionary<string, string> data)
        {
            Id = "";
            Title = "";
            Body = "";
            Data = data;
        }
    }
}
