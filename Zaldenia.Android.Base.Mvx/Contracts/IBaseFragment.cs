/*
 * An empty marker interface: implementing it adds no members, only a type to test for.
 */
namespace Zaldenia.Android.Base.Mvx.Contracts
{
	public interface IBaseFragment
	{
	}
}
