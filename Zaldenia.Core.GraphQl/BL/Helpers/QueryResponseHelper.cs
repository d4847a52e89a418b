/*
 * One part of a batched response: its query key, result type and result.
 */
namespace Zaldenia.Core.GraphQl.BL.Helpers
{
    public class QueryResponseHelper
    {
        public object? result { get; set; }
        public Type ResultType { get; set; }
        public string Query { get; set; }
    }
}
