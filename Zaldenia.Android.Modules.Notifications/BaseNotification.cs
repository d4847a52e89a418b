/*
 * The default type that ProcessNotification deserializes a tapped notification's JSON payload
 * into.
 */
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Android.Modules.Notifications
{
    public class BaseNotification : INotification
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Write-only, so a Description property in the JSON fills Body.
        /// </summary>
        public string Description { set => Body = value; }
        public Dictionary<string, string> Data { get; set; }
    }
}
