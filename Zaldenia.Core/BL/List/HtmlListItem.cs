/*
 * List item holding HTML to show, raising a property change whenever DisplayHtml is assigned.
 */
using Zaldenia.Core;

namespace Zaldenia.Core.BL.List
{
    public class HtmlListItem : BaseListItem
    {
        string _displayHtml = null;
        public string DisplayHtml { get { return _displayHtml; } set { _displayHtml = value; RaisePropertyChanged(() => DisplayHtml); } }
    }
}
