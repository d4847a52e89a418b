/*
 * Java object that carries the Uris chosen by PickMediaContract through the activity result
 * callback.
 */
using AndroidX.Activity.Result.Contract;
using Uri = Android.Net.Uri;
using Object = Java.Lang.Object;

namespace Zaldenia.Android.Base.Mvx.Launchers.CallbackResults;

public class PickMediaResult : Object
{
    public Uri[]? Items { get; set; }
}
