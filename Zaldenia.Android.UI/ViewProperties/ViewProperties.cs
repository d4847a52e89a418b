/*
 * Horizontal and vertical choices that AlignToParent maps to RelativeLayout rules.
 */
namespace Zaldenia.Android.UI.ViewProperties
{
    public enum XAlign
    {
        Left,
        Right,
        Center
    }

    public enum YAlign
    {
        Top,
        Bottom,
        Center
    }
    
}
