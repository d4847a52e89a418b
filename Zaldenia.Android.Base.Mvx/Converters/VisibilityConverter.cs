/*
 * Maps a bound bool to a view state: true gives Visible and false gives Gone, so a hidden view
 * also takes no layout space.
 */
using System;
using System.Globalization;
using Android.Views;
using MvvmCross.Converters;

namespace Zaldenia.Android.Base.Mvx.Converters;

public class VisibilityConverter : MvxValueConverter<bool, ViewStates>
{
    protected override ViewStates Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        => value ? ViewStates.Visible : ViewStates.Gone;
}
