/*
 * Horizontal or vertical arrangement choice for buttons.
 */
namespace Zaldenia.Core.Common
{
    public enum ButtonOrientation
    {
        Horizontal,
        Vertical
    }
}
