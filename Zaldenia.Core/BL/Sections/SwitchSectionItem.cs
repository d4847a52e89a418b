/*
 * Boolean item for the Switch type; its constructor marks it for accessibility as a switch.
 */
using Zaldenia.Core.BL.Sections.Contracts;
using Zaldenia.Core.Attributes;

namespace Zaldenia.Core.BL.Sections
{
	[SectionItemConfiguration(SectionItemType.Switch)]
	public class SwitchSectionItem : BaseSectionItem<bool>
	{
		public SwitchSectionItem()
		{
            AccessibilityType = AccessibilityType.Switch;
		}
	}
}
