using System.Text.RegularExpressions;

namespace Zaldenia.Core.Firebase.Analytics.Common;

/// <summary>
/// Parameter names that Firebase Analytics knows.
/// </summary>
public enum AnalyticsParameter
{
    ScreenName,
    ScreenClass
}

/// <summary>
/// The lookbehind skips the first capital, so there is no leading underscore: ScreenClass gives
/// screen_class.
/// </summary>
public static class AnalyticsParameterExtensions
{
    /// <summary>
    /// The name Firebase uses for the parameter: ScreenName becomes screen_name.
    /// </summary>
    public static string ConvertToString(this AnalyticsParameter parameter)
        => Regex.Replace(parameter.ToString(), "(?<!^)([A-Z])", "_$1").ToLowerInvariant();
}
