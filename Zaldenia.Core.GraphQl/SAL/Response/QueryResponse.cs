/*
 * Holds the part results of a batched Query and looks them up by query-name prefix, by name plus
 * parameters, or by result type.
 */
using Zaldenia.Core.GraphQl.BL.Helpers;

namespace Zaldenia.Core.GraphQl.SAL.Response
{
    public class QueryResponse : BaseResponse
    {
        public List<QueryResponseHelper> Responses { get; set; } = new ();

        public T? GetResponse<T>(string queryName)
            where T : class => Responses.SingleOrDefault(i => i.Query.StartsWith(queryName))?.result as T;

        public T? GetResponse<T>(string queryName, string parameters)
            where T : class => Responses.SingleOrDefault(i => i.Query.StartsWith(queryName + parameters))?.result as T;

        public T? GetResponse<T>()
            where T : class => Responses.SingleOrDefault(i => i.ResultType == typeof(T))?.result as T;
    }
}
