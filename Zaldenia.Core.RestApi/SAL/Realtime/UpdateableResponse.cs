using Zaldenia.Core.ApiBase.BL.Contracts;
using Zaldenia.Core.ApiBase.Common;

namespace Zaldenia.Core.RestApi.SAL.Realtime;

/// <summary>
/// The answer of an updateable get: first the cached result, then each fresh one, handed to the update action.
/// </summary>
public class UpdateableResponse<T> : ApiBase.BL.UpdateableResponse
    where T : class, IResponse, new()
{
    private readonly Action<T> _onUpdate;

    public UpdateableResponse(Action<T> onUpdate) => _onUpdate = onUpdate;

    public T? Result { get; private set; }

    public FetchSource Source { get; private set; }

    /// <summary>
    /// A null result keeps the previous Source. The update action runs only for a non-null result
    /// when notify is set.
    /// </summary>
    public void UpdateResult(T? result, bool notify)
    {
        Result = result;
        Source = result?.Source ?? Source;
        if (notify && result != null)
            ExecuteUpdateAction(result, result.Source);
    }

    /// <summary>
    /// Throws if result is not a T.
    /// </summary>
    public override void ExecuteUpdateAction(object result, FetchSource source) => _onUpdate?.Invoke((T)result);

    public override object GetResult() => Result;
}
