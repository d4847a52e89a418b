/*
 * List item holding a collection of child items, with accessibility set to header at construction.
 */
using System.Collections.ObjectModel;
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Core.BL.List
{
    public class BaseListSection : BaseListItem, IListSection
    {
        public ObservableCollection<IListItem> ListItems { get; set; }



        public BaseListSection()
        {
            this.AccessibilityType = AccessibilityType.Header;
        }
    }
}
