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
        return id
            .OrderBy(i => i)
            .ToList()
            .Select((t, i) => t * (10 ^ i))
            .Sum();
    }
}
