using Zaldenia.Core.BL.List;

namespace Zaldenia.Talralin.Core.BL.ListItems;

/// <summary>A heading row of a list.</summary>
public class TitleListItem : BaseListItem;
