using AndroidX.Activity.Result.Contract;
using Android.Net;
using Java.Lang;

namespace Zaldenia.Android.Base.Mvx.Launchers.CallbackResults;

public class PickMediaResult : Object
{
    public Uri[]? Items { get; set; }
}
