/*
 * Holds a warning's title, text and subtitle as a list entry; every instance shares the same empty
 * Id.
 */
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.UI;

namespace Zaldenia.Talralin.Core.BL.ListItems;

public class WarningListItem : IListItem
{
    public string Id => string.Empty;
    public ZaldeniaImage Icon { get; set; } = null;
    public string Title { get; set; }
    public string Text { get; set; }
    public string Subtitle { get; set; }
}
