/*
 * Multi-line text input that inherits input validation and adds a line count.
 */
using Zaldenia.Core.Attributes;

namespace Zaldenia.Core.BL.Sections
{
    [SectionItemConfiguration(SectionItemType.MultilineInput)]
    public class MultiLineSectionItem : InputSectionItem
    {
		public int NumberOfLines { get; set; }
	}
}
