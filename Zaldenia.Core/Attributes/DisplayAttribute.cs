using System;

namespace Zaldenia.Core.Attributes
{
    /// <summary>The translation key under which an enum value is shown.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DisplayAttribute(string key) : Attribute
    {
        /// <summary>
        /// Fixed at construction, since attribute arguments must be compile-time constants.
        /// </summary>
        public string Key { get; } = key;
    }
}
