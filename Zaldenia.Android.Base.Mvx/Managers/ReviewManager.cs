/*
 * Shows the Google Play in-app review. RequestReviewFlow starts an asynchronous request with this
 * object as its completion listener. OnComplete then launches the review on the stored activity,
 * or calls OnFailed when the request did not succeed.
 */
using System;
using Android.App;
using Android.Gms.Tasks;
using Xamarin.Google.Android.Play.Core.Review;

namespace Zaldenia.Android.Base.Mvx.Managers;

/// <summary>
/// Deriving from Java.Lang.Object lets this instance be passed to the Play task as a Java listener.
/// </summary>
class ReviewManager : Java.Lang.Object, IOnCompleteListener
{
    private Activity Activity { get; }
    private readonly IReviewManager _managerInstance;
    public Action OnFailed { get; }

    public ReviewManager(Activity activity, Action onFailed)
    {
        Activity = activity;
        OnFailed = onFailed;
        // The factory uses the application context, while the review itself is launched on the
        // activity.
        _managerInstance = ReviewManagerFactory.Create(global::Android.App.Application.Context);
    }

    public void RequestReviewFlow()
    {
        _managerInstance.RequestReviewFlow().AddOnCompleteListener(this);
    }

    public void OnComplete(global::Android.Gms.Tasks.Task task)
    {
        if (!task.IsSuccessful)
        {
            OnFailed?.Invoke();
            return;
        }

        // Launch flow if successful
        var reviewInfo = task.Result as ReviewInfo;
        _managerInstance.LaunchReviewFlow(Activity, reviewInfo);
    }
}
