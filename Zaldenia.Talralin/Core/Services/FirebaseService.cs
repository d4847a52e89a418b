/*
 * Holds analytics log calls until the user consents, and stores consent as a persisted preference
 * flag. Before consent, each Log call is queued as an action. SetConsent enables collection, saves
 * the flag and replays the queue in arrival order.
 */
using Zaldenia.Core.BL;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Firebase.Analytics;
using Zaldenia.Core.Firebase.Analytics.Services;
using Microsoft.Maui.Storage;

namespace Zaldenia.Talralin.Core.Services;
public class FirebaseService
{
    private IPreferences Preferences { get; }

    private FirebaseAnalyticsService Service
        => ZaldeniaFirebaseAnalytics.FirebaseAnalyticsService;

    public bool HasConsent
    {
        // Defaults to false and is read from preferences on every access, so consent survives
        // restarts.
        get => Preferences.Get(nameof(HasConsent), false, nameof(FirebaseService));
        private set => Preferences.Set(nameof(HasConsent), value, nameof(FirebaseService));
    }

    private Queue<Action> Queue { get; } = new();

    public FirebaseService(IPreferences preferences)
    {
        Preferences = preferences;
    }

    public void SetConsent()
    {
        if (HasConsent)
            return;

        Service.SetAnalyticsCollectionEnabled(true);

        // Set before taking the lock, so a Log that waits on the lock sees true once it gets in.
        HasConsent = true;

        lock (Queue)
        {
            while (Queue.Count > 0)
                Queue.Dequeue()?.Invoke();
        }
    }

    public void Log(object sender, string key, object value, LogType type)
    {
        if (HasConsent)
        {
            LogController.Log(sender, key, value, type);
            return;
        }

        lock (Queue)
        {
            // Rechecked under the lock: if SetConsent drained the queue while this call waited,
            // anything enqueued now would never run.
            if (HasConsent)
                LogController.Log(sender, key, value, type);
            else
                Queue.Enqueue(() => { LogController.Log(sender, key, value, type); });
        }
    }

    public void Log(Action action)
    {
        if (action == null)
            return;

        if (HasConsent)
        {
            action.Invoke();
            return;
        }

        lock (Queue)
        {
            if (HasConsent)
                action.Invoke();
            else
                Queue.Enqueue(action);
        }
    }
}
