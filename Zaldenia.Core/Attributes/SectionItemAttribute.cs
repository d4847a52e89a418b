/*
 * Describes one form field for a class or property: its SectionItemType, order index, title, error
 * text, placeholder, validation flags and free-form extension data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Services.Locations.Contracts;

namespace Zaldenia.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class SectionItemAttribute : Attribute
    {
        public SectionItemAttribute(Zaldenia.Core.SectionItemType type, params string[] extensionData)
        {
            this.Type = type;
            // Each entry splits at the first colon: "max:20:x" gives key "max" and value "20:x",
            // and "abc" gives key and value both "abc". A null array gives an empty dictionary,
            // and two entries with the same key make ToDictionary throw.
            this.ExtensionData = extensionData?.ToDictionary(s => s.Split(':', 2).First(), s => s.Split(':', 2).Last()) ?? new Dictionary<string, string>();
        }
        public int Index { get; set; }
        public Zaldenia.Core.SectionItemType Type { get; }

        public string Title { get; set; }
        public string ErrorText { get; set; }

        public bool AutoValidate { get; set; }

        public TimeSpan? AutoValidateAfter { get; set; }

        public bool Inverted { get; set; }


        public bool IsRequired { get; set; }
        public bool IsEnabled { get; set; }

        public string Placeholder { get; set; }

        public Dictionary<string, string> ExtensionData { get; }
    }
}
