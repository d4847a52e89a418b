/*
 * A nullable date-time section item that formats its value with a function the caller supplies. It
 * is valid unless it is required and empty. Setting Value raises a change notice for DisplayValue
 * so bound text refreshes.
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.Sections.Contracts;
using System;
using System.Collections.Generic;

namespace Zaldenia.Core.BL.Sections
{
    [SectionItemConfiguration(SectionItemType.DateTime)]
    public class DateTimeSectionItem : BaseSectionItem<DateTime?>
    {
        public Func<DateTime, string> OnDisplayFormat { get; set; }

        /// <summary>
        /// Null when no formatter is set; a null Value is formatted as default(DateTime), the
        /// minimum date.
        /// </summary>
        public string DisplayValue => OnDisplayFormat?.Invoke(Value.GetValueOrDefault());

        public override DateTime? Value
        {
            get => base.Value;
            set
            {
                base.Value = value;
                RaisePropertyChanged(nameof(DisplayValue));
            }
        }

        public DateTimeType Type { get; set; }

        public DateTimeSectionItem()
        {
            // The default validator ignores its item argument and checks this instance.
            ValidateFunction = (item)=> DefaultValidateFunction();
            AccessibilityType = AccessibilityType.Editable;
        }

        private bool DefaultValidateFunction()
        {
            if (IsRequired)
                return (Value != null);
            return true;
        }
    }
}
