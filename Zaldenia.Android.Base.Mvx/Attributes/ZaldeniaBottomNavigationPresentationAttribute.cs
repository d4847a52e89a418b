/*
 * Fragment presentation attribute that also carries a bottom navigation view id. Its constructor
 * fills the base attribute's fragment container id, host activity view model type and optional
 * fragment host type, and flags the fragment as cacheable.
 */
using Zaldenia.Android.Base.Mvx.Common;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Android.Base.Mvx.Flyout;
using Zaldenia.Android.Base.Mvx.Views.Contracts;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using System;
using IMvxViewModel = MvvmCross.ViewModels.IMvxViewModel;

namespace Zaldenia.Android.Base.Mvx.Attributes
{
    public class ZaldeniaBottomNavigationPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public int BottomNavigationViewId { get; set; }
        
        public ZaldeniaBottomNavigationPresentationAttribute(int bottomNavigationViewId, int fragmentContentId,
            Type activityHostViewModelType, Type fragmentHostType = null)
        {
            BottomNavigationViewId = bottomNavigationViewId;
            FragmentContentId = fragmentContentId;
            ActivityHostViewModelType = activityHostViewModelType;
            // With the default argument, FragmentHostViewType stays null.
            FragmentHostViewType = fragmentHostType;
            // Set by every use of this constructor, so fragments presented this way start out
            // cacheable, though the settable property can still be changed afterwards.
            IsCacheableFragment = true;
        }
    }
}
