/*
 * Forwards the app's log stream to Firebase Analytics. Initialize gets the Firebase instance
 * unless configuration skips that step, then subscribes to LogService.OnLog. Screen entries become
 * screen view events and event entries become named events, with each event's parameters packed
 * into a Bundle by value type. Until Configure has run the instance field is null, so every log
 * call and collection switch is silently dropped.
 */
using Android.OS;
using Zaldenia.Core.BL;
using Zaldenia.Core.Firebase.Analytics.BL;
using Zaldenia.Core.Firebase.Analytics.Common;

namespace Zaldenia.Core.Firebase.Analytics.Services;

/// <summary>
/// Turns the app's logged events and screens (<see cref="Modules.LogService" />) into Firebase Analytics events.
/// </summary>
public class FirebaseAnalyticsService
{
    private global::Firebase.Analytics.FirebaseAnalytics _analytics;

    /// <summary>
    /// Gets the Firebase Analytics instance of the app.
    /// </summary>
    public void Configure()
    {
        _analytics = global::Firebase.Analytics.FirebaseAnalytics.GetInstance(global::Android.App.Application.Context);
    }

    /// <summary>
    /// Configures the service (unless the configuration skips it because the app calls <see cref="ZaldeniaFirebaseAnalytics.Configure" />)
    /// and starts sending log events and screens.
    /// </summary>
    public void Initialize()
    {
        // A missing configuration also runs Configure; only a SkipConfigure of true skips it.
        if (ZaldeniaFirebaseAnalytics.Configuration?.SkipConfigure != true)
            Configure();

        Modules.LogService.OnLog += LogService_OnLog;
    }

    public void SetAnalyticsCollectionEnabled(bool enabled)
    {
        _analytics?.SetAnalyticsCollectionEnabled(enabled);
    }

    private void LogEvent(string name, IEnumerable<Parameter> parameters)
    {
        _analytics?.LogEvent(name, ToBundle(parameters));
    }

    /// <summary>
    /// Screen entries send the log key as screen name and the sender's class name as screen class.
    /// For event entries, a parameter list is sent as is, a single Parameter alone, null as no
    /// parameters, and any other value as one parameter named value. Other log types are ignored.
    /// </summary>
    private void LogService_OnLog(object sender, LogEventArgs e)
    {
        if (e.Type == LogType.Screen)
            LogEvent(global::Firebase.Analytics.FirebaseAnalytics.Event.ScreenView,
                [new Parameter(AnalyticsParameter.ScreenName, $"{e.Key}"), new Parameter(AnalyticsParameter.ScreenClass, sender?.GetType().Name)]);
        else if (e.Type == LogType.Event)
            LogEvent($"{e.Key}", e.Value as IEnumerable<Parameter> ?? (e.Value is Parameter parameter ? [parameter] : e.Value == null ? [] : [new Parameter("value", e.Value)]));
    }

    private static Bundle ToBundle(IEnumerable<Parameter> parameters)
    {
        var bundle = new Bundle();
        foreach (var parameter in parameters)
        {
            switch (parameter.Value)
            {
                // Only int and long become longs; other integral types such as short fall through
                // to the string case.
                case int or long:
                    bundle.PutLong(parameter.Name, Convert.ToInt64(parameter.Value));
                    break;
                case float or double or decimal:
                    bundle.PutDouble(parameter.Name, Convert.ToDouble(parameter.Value));
                    break;
                // Nested parameter lists, such as items that each carry their own parameters,
                // become an array of bundles built by recursing into ToBundle.
                case IEnumerable<IEnumerable<Parameter>> items:
                    bundle.PutParcelableArray(parameter.Name, items.Select(ToBundle).ToArray());
                    break;
                // Everything else is stored as text; a null value stores a null string.
                default:
                    bundle.PutString(parameter.Name, parameter.Value?.ToString());
                    break;
            }
        }

        return bundle;
    }
}
