/*
 * Tells a section view model whether sections come at its load task's start or end.
 */
namespace Zaldenia.Core
{
    public enum SectionsLoadPosition
    {
        WithLoadTaskStart = 0,
        WithLoadTaskTermination
    }
}
