/*
 * Class-level attribute carrying core settings: whether a fixed default language id is used and
 * which one, an optional callback that returns a language id, and whether dialogs wait for another
 * dialog.
 */
using System;

namespace Zaldenia.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CoreConfigurationAttribute : Attribute
    {
        public CoreConfigurationAttribute()
        {
        }

        public CoreConfigurationAttribute(bool useDefaultLanguageId, string defaultLanguageId)
        {
            this.UseDefaultLanguageId = useDefaultLanguageId;
            this.DefaultLanguageId = defaultLanguageId;
        }

        public bool UseDefaultLanguageId { get; set; }
        public string DefaultLanguageId { get; set; }
        /// <summary>
        /// Only subclasses can set this, so both public constructors leave it null.
        /// </summary>
        public Func<string> LanguageIdRetriever { get; protected set; }
        public bool DialogsShouldWaitForDialog { get; set; }
    }
}
