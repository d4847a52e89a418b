/*
 * Abstract hook that applies a new untyped result together with its FetchSource and exposes the
 * current result as an object.
 */
using global::Zaldenia.Core.ApiBase.Common;
using global::System;

namespace Zaldenia.Core.ApiBase.BL;

public abstract class UpdateableResponse
{
    public abstract void ExecuteUpdateAction(object result, FetchSource source);

    public abstract object GetResult();
}
