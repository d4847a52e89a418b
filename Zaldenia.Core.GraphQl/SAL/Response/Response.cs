/*
 * Generic response that carries a single typed Result alongside the base fields.
 */
namespace Zaldenia.Core.GraphQl.SAL.Response
{
    public class Response<T> : BaseResponse
    {
        public T Result { get; set; }
    }
}
