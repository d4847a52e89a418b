/*
 * Distinguishes a default section from a custom one.
 */
namespace Zaldenia.Core
{
    public enum SectionType
    {
        Default,
        Custom
    }
}
