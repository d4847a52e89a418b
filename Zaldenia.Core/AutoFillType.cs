/*
 * Kinds of autofill content an input field may declare.
 */
namespace Zaldenia.Core
{
    public enum AutoFillType
    {
        None,
        Username,
        Password,
        NewPassword,
        OneTimeCode,
    }
}
