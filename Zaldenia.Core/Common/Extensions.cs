/*
 * Returns the first item with the id, cast to T. Gives null if there is none, it has another type,
 * or items is null.
 */
using Zaldenia.Core.BL.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace Zaldenia.Core.Common
{
	public static partial class Extensions
	{
		public static T GetItem<T>(this IEnumerable<IListItem> items, string id) where T : class, IListItem
		{
			return items?.FirstOrDefault(i => i.Id == id) as T;
		}
	}
}
