/*
 * Adds a FlyoutPosition setting to MvvmCross fragment presentation, for classes only; left unset
 * it is Left, the enum's zero value.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Zaldenia.Android.Base.Mvx.Common;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;

namespace Zaldenia.Android.Base.Mvx.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class FlyoutPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public FlyoutPosition FlyoutPosition { get; set; }
    }
}
