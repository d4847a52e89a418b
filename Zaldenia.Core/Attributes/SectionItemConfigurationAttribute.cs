/*
 * Class-level section item attribute that applies to several item types at once, with no extension
 * data.
 */
using System;
using System.Linq;
using Zaldenia.Core.Commands;

namespace Zaldenia.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SectionItemConfigurationAttribute : SectionItemAttribute
    {
        public SectionItemConfigurationAttribute(SectionItemType type, params SectionItemType[] types) : base (type, Array.Empty<string>())
        {
            // The extra types come first and the primary type last, so (Input, Date, Time) yields
            // [Date, Time, Input].
            Types = types.Concat(new[] { type }).ToArray();
        }
        public SectionItemType[] Types { get; }
    }
}
