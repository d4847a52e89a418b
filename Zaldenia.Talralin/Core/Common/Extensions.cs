using Zaldenia.Core;

namespace Zaldenia.Talralin.Core.Common;

/// <summary>
/// GetInsertIndex sorts a copy with the item appended: [Ann, Cor] plus Bob gives 1, and the list
/// itself is left as it was.
/// </summary>
public static class Extensions
{
    /// <summary>Where the item goes in the list so that the list stays in the given order.</summary>
    public static int GetInsertIndex<T>(this IList<T> list, T item, Func<IEnumerable<T>, IOrderedEnumerable<T>> order) =>
        order(list.Append(item)).ToList().IndexOf(item);

    /// <summary>
    /// Null and empty come back unchanged; "ride" gives "Ride".
    /// </summary>
    public static string FirstCharToUpper(this string text) =>
        string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text[1..];

    /// <summary>The enum value's text: its translated [Display] key (the framework's list items of the enum).</summary>
    public static string ToDisplayText(this Enum value) =>
        value.GetType().ConvertEnumToListItems().Single(item => item.Id == Convert.ToInt32(value).ToString()).Title;
}
