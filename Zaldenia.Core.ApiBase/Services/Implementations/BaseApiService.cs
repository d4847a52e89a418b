/*
 * Shared key helpers for the cache and storage services. Both derive keys through GetKey, so an
 * entry written by one is found by the other for the same result type and input.
 */
using global::Zaldenia.Core.ApiBase.BL.Contracts;
using global::System;
using global::System.Linq;
using global::System.Threading.Tasks;
namespace Zaldenia.Core.ApiBase.Services.Implementations;

public abstract class BaseApiService
{
    #region Auxiliary Methods

    /// <summary>
    /// Drops every character that is not a letter or digit. For example, type User, endpoint
    /// "/users" and parameters "?id=5" give "Userusersid5".
    /// </summary>
    protected virtual string GetKey<TResult>(IInput input) => new string((GetTypeName<TResult>() + input.Endpoint + input.Parameters).Where(char.IsLetterOrDigit).ToArray());

    /// <summary>
    /// Unwraps one level: User[] and List&lt;User&gt; both yield "User", so arrays, lists and
    /// single items share a key prefix, which Clear&lt;T&gt; relies on.
    /// </summary>
    protected virtual string GetTypeName<TResult>()
    {
        Type typeOfResult = typeof(TResult);
        if (typeOfResult.HasElementType)
            typeOfResult = typeOfResult.GetElementType();
        if (typeOfResult.GetGenericArguments().Any())
            typeOfResult = typeOfResult.GetGenericArguments().First();
        return typeOfResult.Name;
    }

    #endregion
}
