/*
 * Kinds of section item a field can be, from plain, secure and credit card inputs to dates,
 * toggles, buttons, HTML, dropdowns, media and radio choices; the section item attributes take
 * these values.
 */
using System;
namespace Zaldenia.Core
{
    public enum SectionItemType
    {
        Input,
        SecureInput,
        EmailInput,
        PhoneInput,
        NumberInput,
        MultilineInput,

        Date,
        DateTime,

        Checkbox,
        Switch,

        Button,
        Html,
        Spacing,
        Dropdown,
        Text,
        VersionNumber,
        NavigateButton,
        Media,
        Custom,
        Time,
        Language,
        CreditCardNumberInput,
        CreditCardExpirationDateInput,
        CreditCardSecurityCodeInput,
        Gender,
        Radio
    }
}
