/*
 * Common response fields: a success flag, a message, an exception and a FetchSource; subclasses
 * can override the first three.
 */
namespace Zaldenia.Core.GraphQl.SAL.Response
{
    public class BaseResponse : ApiBase.BL.Contracts.IResponse
    {
        public virtual bool Success { get; set; }
        public virtual string Message { get; set; }
        public virtual Exception Exception { get; set; }
        public ApiBase.Common.FetchSource Source { get; set; }
    }
}
