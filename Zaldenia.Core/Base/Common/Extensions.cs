/*
 * Finds a list item by Id and returns it as T, or null if the sequence is null, nothing matches,
 * or the first match is not a T.
 */
using System.Collections.Generic;
using System.Linq;
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Core.Base.Common
{
    public static class Extensions
    {
        public static T GetItem<T>(this IEnumerable<IListItem> items, string id)
                    where T : class, IListItem
        {
            return items?.FirstOrDefault(i => i.Id == id) as T;
        }
    }
}
