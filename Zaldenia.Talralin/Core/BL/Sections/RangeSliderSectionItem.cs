using Zaldenia.Core.BL.List;

namespace Zaldenia.Talralin.Core.BL.Sections;

/// <summary>A range of a filter screen (e.g. a distance from and to).</summary>
public class RangeSliderSectionItem : BaseListItem
{
    /// <summary>
    /// Plain values; setting them raises no property change.
    /// </summary>
    public double From { get; set; }
    public double To { get; set; }
}
