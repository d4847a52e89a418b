using MvvmCross.ViewModels;
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Core.BL.List
{
    /// <summary>An item of a bound list that tells its views when a property changes.</summary>
    public class BaseListItem : MvxNotifyPropertyChanged, IListItem
    {
        /// <summary>
        /// Plain auto-properties: setting them raises no PropertyChanged.
        /// </summary>
        public string Id { get; set; }

        public virtual string Title { get; set; }

        public AccessibilityType AccessibilityType { get; set; }
        public string AccessibilityText { get; set; }
        public string AccessibilityRole { get; set; }
    }
}
