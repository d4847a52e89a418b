/*
 * Tells a calendar request whether to add, edit or delete.
 */
namespace Zaldenia.Core
{
    public enum ModificationType
    {
        Add = 0,
        Edit = 1,
        Delete = 2
    }
}
