/*
 * Response whose generic form holds typed Data, while the base exposes Source, Success and the
 * payload type.
 */
using Zaldenia.Core.ApiBase.BL.Contracts;
using Zaldenia.Core.ApiBase.Common;

namespace Zaldenia.Core.RestApi.SAL.Responses;

public abstract class SimpleResponse : IResponse
{
    public FetchSource Source { get; set; }
    public bool Success { get; set; }

    public abstract Type GetObjectType();

    public abstract void SetData(object data);
}

public class SimpleResponse<T> : SimpleResponse
{
    public T Data { get; set; }
    

    public override Type GetObjectType()
    {
        return typeof(T);
    }

    public override void SetData(object data)
    {
        // Values that are not a T, null included, are ignored and Data keeps its previous value.
        if (data is T d) 
            Data = d;
    }
}
