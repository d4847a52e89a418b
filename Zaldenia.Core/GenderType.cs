/*
 * Gender choices: male, female or other.
 */
namespace Zaldenia.Core
{
    public enum GenderType
    {
        Male,
        Female,
        Other
    }
}
