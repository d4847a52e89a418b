namespace Zaldenia.Core.BL.Sections
{
    public class MultiLineSectionItem : InputSectionItem
    {
		public int NumberOfLines { get; set; }
	}
}
