/*
 * Contract for an object exposing an Android Bundle through a getter.
 */
using Android.OS;

namespace Zaldenia.Android.Base.Mvx.Contracts
{
	public interface IMapParent
	{
		public Bundle Bundle { get; }
	}
}
