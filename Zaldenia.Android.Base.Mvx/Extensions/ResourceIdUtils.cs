using System.Linq;

namespace Zaldenia.Android.Base.Mvx.Extensions;

public static class ResourceIdUtils
{
    /// <summary>
    /// Used to generate Android resource id, that cannot be overlapped
    /// with other resource ids due to the way how resource localizer works.
    /// </summary>
    /// <param name="id">id, f.e. tab_bar</param>
    public static int Id(this string id)
    {
        // Characters are sorted in descending order, then folded in base 10. For "ab": 'b' gives
        // 98, then 98 × 10 + 97 gives 1077. With unchecked, long strings wrap around instead of
        // throwing.
        return id
            .OrderByDescending(i => i)
            .Aggregate(0, (sum, t) => unchecked(sum * 10 + t)); // the sum of each t * 10 to the power of its index
    }
}
