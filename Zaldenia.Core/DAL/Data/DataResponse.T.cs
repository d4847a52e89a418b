/*
 * Adds a typed, nullable Result payload to the base response status and messages.
 */
using Zaldenia.Core.Common.Contracts;


namespace Zaldenia.Core.DAL.Data
{
    public class DataResponse<T>: DataResponse
    {
        public T? Result { get; set; }
    }
}
