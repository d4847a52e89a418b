/*
 * Declares news calls: a paged list for an optional club, and one item by id.
 */
using Zaldenia.Core.GraphQl.BL;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Core.SAL;

public interface INewsApi
{
    Task<CollectionSegment<News>> FetchNews(Guid? clubId, int skip, int take);

    Task<News> FetchNewsItem(Guid id);
}
