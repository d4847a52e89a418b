/*
 * Accessibility kinds an item or command can carry; None is 0, the default of an unset field.
 */
namespace Zaldenia.Core
{
    public enum AccessibilityType
    {
        None = 0,
        Header,
        Checkbox,
        Editable,
        EditText,
        Radio,
        Switch
    }
}
