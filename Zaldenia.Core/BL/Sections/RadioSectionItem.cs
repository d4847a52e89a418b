/*
 * Boolean item for the Radio type, announced to accessibility as a radio control and carrying a
 * GroupName string.
 */
using Zaldenia.Core.BL.Sections.Contracts;
using Zaldenia.Core.Attributes;

namespace Zaldenia.Core.BL.Sections
{
    [SectionItemConfiguration(SectionItemType.Radio)]
    public class RadioSectionItem : BaseSectionItem<bool>
    {
        public RadioSectionItem()
        {
            AccessibilityType = AccessibilityType.Radio;
        }

        public string GroupName { get; set; }
    }
}
