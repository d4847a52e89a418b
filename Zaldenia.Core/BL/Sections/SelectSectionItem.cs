/*
 * Dropdown item whose choices are held in ListItems. SectionGenerator fills them from enums or
 * from an asynchronous Fetch method, and setting them raises a change notification.
 */
using System.Collections.Generic;
using Zaldenia.Core.BL.Sections.Contracts;
using Zaldenia.Core.Attributes;

namespace Zaldenia.Core.BL.Sections
{
    [SectionItemConfiguration(SectionItemType.Dropdown)]
    public class SelectSectionItem<T> : BaseSectionItem<T>
    {
        private IEnumerable<T> _ListItems;

        public IEnumerable<T> ListItems {
            get { return _ListItems; }
            set {
                _ListItems = value;
                RaisePropertyChanged(nameof(ListItems));
            }
        }
    }
}
