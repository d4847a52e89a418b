/*
 * Contract for running GraphQL requests asynchronously, either as a typed input whose result T
 * needs a parameterless constructor, or as a raw query.
 */
using Zaldenia.Core.GraphQl.BL.Helpers;
using Zaldenia.Core.GraphQl.SAL.Response;
using System.Threading.Tasks;

namespace Zaldenia.Core.GraphQl.SAL
{
    public interface IGraphQLClient
    {
        Task<T> ExecuteQuery<T, TResult>(GraphQLInput input) where T : BaseResponse, new();
        Task<QueryResponse> ExecuteQuery(Query query);
    }
}
