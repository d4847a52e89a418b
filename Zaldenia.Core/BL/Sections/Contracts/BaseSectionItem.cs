/*
 * Form-field items for section lists. The generic class stores a typed value that reads as
 * DefaultValue until it is first assigned, and the non-generic base holds shared state such as
 * validity, error text and visibility, plus the validation hooks. Assigning Value marks the item
 * changed, calls OnValueChanged, raises a property change and, when AutoValidate is on, validates
 * either at once or after AutoValidateAfter. Validation combines ValidateFunction with DoValidate.
 * The base also reaches Value and DefaultValue by reflection for callers that lack the type
 * argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Zaldenia.Core.BL.List;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Common;

namespace Zaldenia.Core.BL.Sections.Contracts
{
    public abstract class BaseSectionItem<T> : BaseSectionItem
    {
        T _Value, _DefaultValue;

        public virtual T Value
        {
            // Before the first assignment, a read returns DefaultValue, so changing DefaultValue
            // also changes what an untouched item reports.
            get { return IsChanged ? _Value : DefaultValue; }
            set
            {
                _Value = value;
                IsChanged = true;


                if (OnValueChanged != null)
                    OnValueChanged(this, value);

                RaisePropertyChanged(() => Value);

                if (!this.AutoValidate)
                    return;


                //check if delay exist and wait delay value and then validate
                if (AutoValidateAfter.HasValue)
                    DelayValidation(value);
                else
                    Validate();
            }
        }

        /// <summary>
        /// Debounce: the setter does not wait for this. After the delay it validates only if Value
        /// still equals the value that started the wait, so typing "a" then "ab" within the delay
        /// skips the first check and validates once.
        /// </summary>
        private async void DelayValidation(T oldValue)
        {
            await Task.Delay((int)this.AutoValidateAfter.GetValueOrDefault().TotalMilliseconds);

            if (Equals(oldValue, this.Value))
                Validate();
        }

        public T DefaultValue
        {
            get { return _DefaultValue; }
            set { _DefaultValue = value; }
        }

        public Action<BaseSectionItem, T> OnValueChanged { get; set; }

        public override bool Validate()
        {
            // A missing ValidateFunction counts as valid. DoValidate runs only when that check
            // passed, and a null from it keeps the earlier result.
            var res = ValidateFunction?.Invoke(this) ?? true;

            try
            {
                if (res)
                    res = DoValidate() ?? res;

                return res;
            }
            finally
            {
                // State changes only when IsChanged is set and the result differs from IsValid. An
                // untouched item keeps IsValid true even when invalid, and an unchanged result
                // leaves the existing error text in place.
                if (IsChanged && this.IsValid != res)
                {
                    string message = GetErrorMessage();

                    // With CanShowError off the text is cleared even on failure, but IsValid still
                    // updates. A failure with blank message uses the translated Error_InvalidInput
                    // key.
                    if (this.CanShowError)
                    {
                        if (!res && string.IsNullOrWhiteSpace(message))
                            this.ErrorText = "Error_InvalidInput".Translate();
                        else
                            this.ErrorText = message;
                    }
                    else
                        this.ErrorText = string.Empty;

                    this.IsValid = res;
                }
            }
        }


        public override void Dispose()
        {
        }

        /// <summary>
        /// Assigning through the setter fires OnValueChanged, the property change and any
        /// auto-validation before IsChanged is cleared.
        /// </summary>
        public override void Reset()
        {
            Value = DefaultValue;
            IsChanged = false;
        }

        /// <summary>
        /// Makes the current Value the new default and clears IsChanged, so later reads return that
        /// stored default.
        /// </summary>
        public override void ApplyValueAsDefault()
        {
            this.DefaultValue = Value;
            IsChanged = false;
        }
    }

    public abstract class BaseSectionItem : BaseListItem
    {
        public abstract void Dispose();
        public abstract void Reset();
        public abstract bool Validate();
        public abstract void ApplyValueAsDefault();



        #region Properties

        public bool Inverted { get; set; }

        bool _canShowError = true;
        public bool CanShowError { get { return _canShowError; } set { _canShowError = value; RaisePropertyChanged("CanShowError"); } }

        /// <summary>
        /// Takes the first readable property named Value from GetAllProperties on the runtime type.
        /// If there is none, GetValue returns null and SetValue does nothing.
        /// </summary>
        PropertyInfo GetValueProperty() => GetType().GetTypeInfo().GetAllProperties().FirstOrDefault(p => p.CanRead && p.Name == "Value");
        PropertyInfo GetDefaultValueProperty() => GetType().GetTypeInfo().GetAllProperties().FirstOrDefault(p => p.CanRead && p.Name == "DefaultValue");


        public object GetValue() => GetValueProperty()?.GetValue(this);
        /// <summary>
        /// Yields default(T) when the value is null or of another type, so GetValue&lt;int&gt;() on
        /// a string item gives 0.
        /// </summary>
        public T GetValue<T>() => GetValue() is T t ? t : default(T);

        /// <summary>
        /// Goes through the Value setter, so it marks the item changed and may validate; a value of
        /// the wrong type makes reflection throw.
        /// </summary>
        public void SetValue(object value) => GetValueProperty()?.SetValue(this, value);
        public void SetDefaultValue(object value) => GetDefaultValueProperty()?.SetValue(this, value);

        string _placeholder;
        public string Placeholder { get { return _placeholder; } set { _placeholder = value; RaisePropertyChanged(() => Placeholder); } }

        string _ErrorText;
        /// <summary>
        /// Falls back to GetErrorMessage while no text is stored; assigning null restores that
        /// fallback, but the empty string that Validate may set does not.
        /// </summary>
        public string ErrorText { get { return _ErrorText ?? GetErrorMessage(); } set { _ErrorText = value; RaisePropertyChanged(() => ErrorText); } }

        bool _IsValid = true;
        public bool IsValid { get { return _IsValid; } set { _IsValid = value; RaisePropertyChanged(() => IsValid); } }

        bool _IsVisible = true;
        public bool IsVisible { get { return _IsVisible; } set { _IsVisible = value; RaisePropertyChanged(() => IsVisible); } }

        bool _IsEnabled = true;
        public bool IsEnabled { get { return _IsEnabled; } set { _IsEnabled = value; RaisePropertyChanged(() => IsEnabled); } }



        public bool AutoValidate { get; set; }
        public TimeSpan? AutoValidateAfter { get; set; }

        public bool IsRequired { get; set; }

        bool isChanged;
        /// <summary>
        /// Only subclasses set this. It decides whether Validate updates IsValid and ErrorText.
        /// </summary>
        public bool IsChanged { get { return isChanged; } protected set { isChanged = value; RaisePropertyChanged(() => IsChanged); } }


        public Func<BaseSectionItem, bool> ValidateFunction { get; set; }
        public Func<BaseSectionItem, string> ErrorMessageFunction { get; set; }
        public Action<BaseSectionItem, object> OnSave { get; set; }

        public virtual ZaldeniaCommand Command { get; set; }
        #endregion
        /// <summary>
        /// Subclass check: null means no opinion and keeps the ValidateFunction result.
        /// </summary>
        protected virtual bool? DoValidate()
        {
            return null;
        }

        protected virtual string GetErrorMessage()
        {
            // Empty string when no ErrorMessageFunction is set.
            return ErrorMessageFunction?.Invoke(this) ?? string.Empty;
        }
    }
}
