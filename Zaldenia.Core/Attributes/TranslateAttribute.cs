using System;

namespace Zaldenia.Core.Attributes
{
    /// <summary>Marks a T_ property that SetTranslations fills with the text of the key.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TranslateAttribute(string key) : Attribute
    {
        /// <summary>
        /// Fixed at construction, since attribute arguments must be constants.
        /// </summary>
        public string Key { get; } = key;
    }
}
