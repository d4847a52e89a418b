/*
 * A boolean section item registered as the checkbox type, which marks itself with the checkbox
 * accessibility type.
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.Sections.Contracts;

namespace Zaldenia.Core.BL.Sections
{
    [SectionItemConfiguration(SectionItemType.Checkbox)]
    public class CheckboxSectionItem : BaseSectionItem<bool>
    {
        public CheckboxSectionItem()
        {
            AccessibilityType = AccessibilityType.Checkbox;
        }
    }
}
