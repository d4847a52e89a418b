/*
 * Activity contract exposing a settable BaseFragmentView through its FragmentView property.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using Zaldenia.Android.Base.Mvx.Flyout;

namespace Zaldenia.Android.Base.Mvx.Contracts
{
	public interface IFlyoutActivity
	{
		public BaseFragmentView FragmentView { get; set; }


	}
}
