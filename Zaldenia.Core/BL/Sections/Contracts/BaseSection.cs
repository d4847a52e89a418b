/*
 * Holds the items of one section and runs section-wide operations over them: change detection,
 * validation, saving and finding the first error. Each of these operations casts the list entries
 * to BaseSectionItem, so the list must hold only such items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.BL.List;

namespace Zaldenia.Core.BL.Sections.Contracts
{
    public abstract class BaseSection : BaseListItem
    {
        public bool IsVisible { get; set; } = true;

        private ObservableCollection<IListItem> _listItems;

        /// <summary>
        /// Hides the base ListItems. Setting it also raises change notifications for HasItems and
        /// HasChanges, since both are derived from the list.
        /// </summary>
        public new ObservableCollection<IListItem> ListItems
        {
            get => _listItems;
            set
            {
                _listItems = value;
                RaisePropertyChanged(nameof(ListItems));
                RaisePropertyChanged(nameof(HasItems));
                RaisePropertyChanged(nameof(HasChanges));
            }
        }

        public bool HasItems => ListItems != null && ListItems.Count > 0;

        protected IEnumerable<BaseSectionItem> SectionItems => ListItems?.Cast<BaseSectionItem>() ?? Enumerable.Empty<BaseSectionItem>();

        private string _title;

        public override string Title
        {
            get { return _title; }
            // AccessibilityText follows the title only while the two are equal. For example, with
            // both "A", setting "B" updates both, but an accessibility text that was set
            // separately is kept.
            set
            {
                if (AccessibilityText == _title)
                {
                    AccessibilityText = value;
                }
                _title = value;
                RaisePropertyChanged(nameof(Title));
                RaisePropertyChanged(nameof(HasTitle));
            }
        }

        public bool HasTitle => !string.IsNullOrWhiteSpace(Title);

        /// <summary>
        /// ORs IsChanged over every item without stopping early; an empty or null list gives false.
        /// </summary>
        public bool HasChanges => SectionItems.Aggregate(false, (current, item) => current | item.IsChanged);

        /// <summary>
        /// With continueIfError true, every item is validated even after one fails; false stops at
        /// the first invalid item. A section with no items counts as valid.
        /// </summary>
        public bool Validate(bool continueIfError = true)
        {
            var valid = true;

            if (!HasItems)
            {
                return valid;
            }

            foreach (var item in SectionItems)
            {
                if (!item.Validate())
                {
                    valid = false;
                    if (!continueIfError)
                    {
                        break;
                    }
                }
            }

            return valid;
        }

        public void Save(object param = null)
        {
            if (!HasItems)
            {
                return;
            }

            foreach (var item in SectionItems)
            {
                item.OnSave?.Invoke(item, param);
            }
        }

        /// <summary>
        /// Runs Validate on each item again and returns the ErrorText of the first one that fails,
        /// or an empty string if none fails.
        /// </summary>
        public string GetErrorText()
        {
            foreach (var item in SectionItems)
            {
                if (!item.Validate())
                {
                    return item.ErrorText;
                }
            }

            return string.Empty;
        }
    }
}
