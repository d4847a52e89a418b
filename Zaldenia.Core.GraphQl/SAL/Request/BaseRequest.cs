/*
 * Plain request description: query name, result name, parameter text and mutation flag.
 */
namespace Zaldenia.Core.GraphQl.SAL.Request
{
    public class BaseRequest
    {
        public string Queryname { get; set; }
        public bool IsMutation { get; set; }
        public string Resultname { get; set; }
        public string Parameters { get; set; }
    }
}
