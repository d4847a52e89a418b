/*
 * Fragment contract supplying resource ids for its tab layout and view pager.
 */
namespace Zaldenia.Android.Base.Mvx.Contracts
{
	public interface ITabFragment
	{
		int TabLayoutResourceId { get; }
		int ViewPagerResourceId { get; }
	}
}
