namespace Zaldenia.Talralin.Core.Common;

public static class Extensions
{
    /// <summary>Where the item goes in the list so that the list stays in the given order.</summary>
    public static int GetInsertIndex<T>(this IList<T> list, T item, Func<IEnumerable<T>, IOrderedEnumerable<T>> order) =>
        order(list.Append(item)).ToList().IndexOf(item);

    public static string FirstCharToUpper(this string text) =>
        string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text[1..];
}
