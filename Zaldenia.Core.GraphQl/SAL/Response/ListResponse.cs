/*
 * Response base whose array Result only subclasses can set.
 */
namespace Zaldenia.Core.GraphQl.SAL.Response
{
    public abstract class ListResponse<T> : BaseResponse
    {
        public T[] Result { get; protected set; }
    }
}
