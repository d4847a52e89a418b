/*
 * Holds a weather header's graphic code plus the translated Details and Now labels, which are
 * looked up again on every read.
 */
using Zaldenia.Core;
using Zaldenia.Core.BL.List;

namespace Zaldenia.Talralin.Core.BL.ListItems;

public class WeatherHeaderListItem : BaseListItem
{
    public string GraphicCode { get; set; }
    public string T_Details => Extensions.Translate("Common_Details", null);
    public string T_Now => Extensions.Translate("Common_Now", null);
}
