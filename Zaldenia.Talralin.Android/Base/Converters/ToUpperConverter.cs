/*
 * Binding converter that upper-cases text with the binding's culture, or the current one; null
 * stays null.
 */
using System.Globalization;
using MvvmCross.Converters;

namespace Zaldenia.Talralin.Android.Base.Converters;

public class ToUpperConverter : MvxValueConverter<string, string>
{
    protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture) => value?.ToUpper(culture ?? CultureInfo.CurrentCulture);
}
