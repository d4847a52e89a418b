/*
 * Fragment base that only ties MvvmCross fragments to the app's ViewModel type and IBaseFragment.
 */
using MvvmCross.Platforms.Android.Views.Fragments;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Core.ViewModels;
namespace Zaldenia.Android.Base.Mvx.Lifecycle
{
	public class BaseFragment<TViewModel> : MvxFragment<TViewModel> , IBaseFragment where TViewModel : ViewModel
    {

    }
}
