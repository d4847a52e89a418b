/*
 * Placement a FlyoutPresentationAttribute gives a fragment: left, content or right.
 */
namespace Zaldenia.Android.Base.Mvx.Common
{
	public enum FlyoutPosition
	{
		Left,
		Content,
		Right
	}
}
