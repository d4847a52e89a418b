/*
 * Contracts for paged loading. A server page reports its items, current page and total pages. A
 * collection exposes its loaded items, its first response, a loading flag and a load-more command.
 */
using System.Collections;
using Zaldenia.Core.Commands;

namespace Zaldenia.Core.Common
{
    /// <summary>One page of a paged server answer.</summary>
    public interface IPaginationResponse
    {
        IEnumerable Items { get; }
        int CurrentPage { get; }
        int TotalPages { get; }
    }

    public interface IPagedObservableCollection
    {
        IEnumerable Items { get; }
        IPaginationResponse StartResponse { get; }
        int CurrentPage { get; }
        bool IsLoading { get; }
        ZaldeniaCommand C_LoadMore { get; }
    }
}
