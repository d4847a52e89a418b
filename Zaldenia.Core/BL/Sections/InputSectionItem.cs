/*
 * Single-line text item for the Input and EmailInput types. The constructor installs a default
 * validator, which SectionGenerator keeps unless the data object supplies its own validation
 * method. Both validation and the error message switch on KeyboardType, not on which item type was
 * requested.
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL.Sections.Contracts;
using Zaldenia.Core.Common;

namespace Zaldenia.Core.BL.Sections
{
    [SectionItemConfiguration(SectionItemType.Input, SectionItemType.EmailInput)]
    public class InputSectionItem : BaseSectionItem<string>
    {
        public const string EmailKeyboardType = "KeyboardType:Email";
        public const string SecureKeyboardType = "KeyboardType:Secure";
        public const string DecimalPadKeyboardType = "KeyboardType:DecimalPad";
        public const string NamePhoneKeyboardType = "KeyboardType:NamePhone";
        public const string NumbersKeyboardType = "KeyboardType:Numbers";
        public const string NumbersAndPunctuationKeyboardType = "KeyboardType:NumbersAndPunctuation";
        public const string PhoneKeyboardType = "KeyboardType:Phone";
        public const string UrlKeyboardType = "KeyboardType:Url";
        public const string WebSearchKeyboardType = "KeyboardType:WebSearch";

        public KeyboardType KeyboardType { get; set; }

        public AutoFillType AutoFillType { get; set; } = AutoFillType.None;

        public bool SecureInput { get; set; } = false;

        public InputSectionItem()
        {
            // The lambda ignores its argument and calls virtual methods, so subclasses can
            // override the checks.
            ValidateFunction = _ => DefaultValidateFunction();
            AccessibilityType = AccessibilityType.EditText;
        }

        /// <summary>
        /// Evaluates which validation is needed based on KeyboardType as default
        /// </summary>
        /// <returns></returns>
        private bool DefaultValidateFunction()
        {
            if (KeyboardType == KeyboardType.Email)
            {
                return ValidateEmail();
            }

            return ValidateInput();
        }

        protected virtual bool ValidateInput()
        {
            // An optional non-email input always passes; a required one needs text that is not
            // only whitespace.
            if (!IsRequired)
            {
                return true;
            }

            return !string.IsNullOrWhiteSpace(Value);
        }

        protected virtual bool ValidateEmail()
        {
            // An empty optional email passes; a required one, or any non-empty text, must pass
            // IsValidEmailAddress.
            if (!IsRequired && string.IsNullOrWhiteSpace(Value))
            {
                return true;
            }

            return Utils.IsValidEmailAddress(Value);
        }

        protected override string GetErrorMessage()
        {
            // Email inputs get a translated invalid-email message instead of the base error
            // message.
            if (KeyboardType == KeyboardType.Email)
            {
                return GetEmailErrorMessage();
            }

            return base.GetErrorMessage();
        }

        protected virtual string GetEmailErrorMessage()
        {
            return "Error_InvalidEmail".Translate();
        }
    }
}
