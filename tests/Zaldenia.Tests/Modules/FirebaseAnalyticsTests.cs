/*
 * Tests the Firebase Analytics module. After the module starts, LogController.Log with
 * LogType.Event becomes a named analytics event carrying its parameters. LogType.Screen becomes a
 * screen_view event with the screen name and the class of the logging object. The module's service
 * can also switch analytics collection on.
 */
using Firebase.Analytics;
using Zaldenia.Core;
using Zaldenia.Core.BL;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Firebase.Analytics;
using Zaldenia.Core.Firebase.Analytics.Attributes;
using Zaldenia.Core.Firebase.Analytics.BL;
using Xunit;

namespace Zaldenia.Tests.ModuleTests;

[FirebaseAnalyticsConfiguration]
public class FirebaseAnalyticsSettings;

public class FirebaseAnalyticsTests
{
    [Fact]
    public async Task Logged_events_and_screens_become_analytics_events_and_collection_can_be_switched_on()
    {
        await TestSetup.Start(typeof(ZaldeniaFirebaseAnalytics));
        var analytics = FirebaseAnalytics.GetInstance(global::Android.App.Application.Context);

        LogController.Log(this, "Ride_Opened", new[] { new Parameter("ride_id", "ride-7"), new Parameter("distance", 42) }, LogType.Event);
        LogController.Log(this, "RideDetail", null, LogType.Screen);
        ZaldeniaFirebaseAnalytics.FirebaseAnalyticsService.SetAnalyticsCollectionEnabled(true);

        // The int parameter 42 is read back with GetLong, so numeric parameters are expected to be
        // stored as longs.
        var opened = Assert.Single(analytics.Events, e => e.Name == "Ride_Opened").Parameters;
        Assert.Equal(("ride-7", 42L), (opened.GetString("ride_id"), opened.GetLong("distance")));
        var screen = analytics.Events.Last(e => e.Name == FirebaseAnalytics.Event.ScreenView).Parameters;
        // screen_class is the type name of the sender passed first to LogController.Log, here this
        // test class.
        Assert.Equal(("RideDetail", nameof(FirebaseAnalyticsTests)), (screen.GetString("screen_name"), screen.GetString("screen_class")));
        Assert.True(analytics.AnalyticsCollectionEnabled);
    }
}
