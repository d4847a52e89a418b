using System.Collections.Generic;
using System.Linq.Expressions;

using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Core.DL.Contracts
{
	/// <summary>
	///     General local cache interface
	/// </summary>
	public interface ICache
	{
		/// <summary>
		///     Get item from cache
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="id"></param>
		/// <returns></returns>
		T GetItem<T>(object id) where T : class, IEntity, new();

		/// <summary>
		///     Get all items for concrete cache object
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		IEnumerable<T> GetItems<T>() where T : class, IEntity, new();

		/// <summary>
		///     Save item to the cache
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="Item"></param>
		void SaveItem<T>(T Item) where T : class, IEntity, new();

		/// <summary>
		///     Save all items in one transaction
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="items"></param>
		void SaveItems<T>(IEnumerable<T> items) where T : IEntity, new();

		/// <summary>
		/// Overload with an explicit insert flag; both SaveItem forms require T to be a class.
		/// </summary>
		void SaveItem<T>(T Item, bool forceInsert) where T : class, IEntity, new();

		/// <summary>
		/// Unlike the single-item methods, the batch SaveItems and DeleteItems overloads drop the
		/// class constraint, so T may also be a struct implementing IEntity. Generic code over
		/// ICache must meet each method's own constraints.
		/// </summary>
		void SaveItems<T>(IEnumerable<T> items, bool insertAllItems) where T : IEntity, new();

		/// <summary>
		///     Delete single item for cache
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="Item"></param>
		void DeleteItem<T>(T Item) where T : class, IEntity, new();

		/// <summary>
		///     Delete all items for cache
		/// </summary>
		/// <typeparam name="T"></typeparam>
		void DeleteItems<T>(IEnumerable<T> Items) where T : IEntity, new();

		/// <summary>
		/// Clears all cached items.
		/// </summary>
		void ClearCache();
	}
}
