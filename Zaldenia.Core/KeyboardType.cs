/*
 * Names the kinds of on-screen keyboard an input can ask for; Default is 0.
 */
namespace Zaldenia.Core
{
    public enum KeyboardType
    {
        Default = 0,
        Email,
        Secure,
        DecimalPad,
        NamePhone,
        Numbers,
        NumbersAndPunctuation,
        Phone,
        Url,
        WebSearch
    }
}
