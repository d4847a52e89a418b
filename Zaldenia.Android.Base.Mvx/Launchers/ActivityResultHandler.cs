/*
 * Adapts a C# callback to AndroidX's IActivityResultCallback. Each result is cast to TResult with
 * as, so a null result, or one of another Java type, reaches the callback as null.
 */
using System;
using Android.Runtime;
using AndroidX.Activity.Result;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Zaldenia.Android.Base.Mvx.Launchers;

public class ActivityResultHandler<TResult> : Object, IActivityResultCallback where TResult : Object
{
    private readonly Action<TResult?> _onResult;

    public ActivityResultHandler(Action<TResult?> onResult)
    {
        _onResult = onResult;
    }

    public void OnActivityResult(Object? result)
    {
        _onResult(result as TResult);
    }
}
