/*
 * Tests app startup and the services it wires: the modules loaded, the language chosen before and
 * after the account loads, and the SignalR service. It also covers welcome messages, analytics
 * held back until consent, translated texts that refill on a language change, and filter helpers.
 * RideTexts is a minimal BaseTranslatesService whose one property is filled from its Translate
 * key.
 */
using Firebase.Analytics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using Xunit;
using Zaldenia.Core;
using Zaldenia.Core.AppCenter;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL;
using Zaldenia.Core.Firebase.Analytics;
using Zaldenia.Core.GraphQl;
using Zaldenia.Core.SignalR;
using Zaldenia.Core.SignalR.Data;
using Zaldenia.Talralin.Core.BL.Helpers;
using Zaldenia.Talralin.Core.SAL;
using Zaldenia.Talralin.Core.Services;
using Zaldenia.Talralin.Core.ViewModels.Filters;
using Zaldenia.Talralin.Server.Common;
using Zaldenia.Talralin.Server.Shared.SAL.SignalR.Requests;
using static Zaldenia.Tests.Talralin.TalralinDevice;

namespace Zaldenia.Tests.Talralin;

/// <summary>A service of the app's kind: its texts follow the member's language.</summary>
public class RideTexts : BaseTranslatesService
{
    /// <summary>
    /// Reads "Apply" in English and "Tapasse" once the member's language is Frysian.
    /// </summary>
    [Translate("Filter_Apply")]
    public string T_Apply { get; private set; }
}

public class StartTests
{
    [Fact]
    public async Task The_app_starts_its_modules_texts_account_and_hub_and_shows_the_splash()
    {
        // The device language is Dutch here, which the language checks below rely on.
        await using var app = await TalralinDevice.Start("nl");

        Assert.Same(app.Splash, app.Device.Current);
        Assert.Contains("TextView \"Talralin\"", app.Device.Screen());
        // All five modules must be registered after startup.
        foreach (var module in new[] { typeof(ZaldeniaCore), typeof(ZaldeniaAppCenter), typeof(GraphQl), typeof(ZaldeniaSignalR), typeof(ZaldeniaFirebaseAnalytics) })
            Assert.Contains(Modules.GetModules<IModule>(), m => m.GetType() == module);
        // before an account has loaded the app speaks the device's language (English where it has no texts in it), then the member's
        Assert.Equal("Toepassen", "Filter_Apply".Translate(new LoginService(null).LanguageCode));
        Java.Util.Locale.Default = new Java.Util.Locale("de");
        Assert.Equal("en", new LoginService(null).LanguageCode);
        // Once the account has loaded, the member's own language is English, so the command text
        // below is English too.
        Assert.Equal(("Anna", "en"), (Get<LoginService>().Data.Member.FirstName, Get<LoginService>().LanguageCode));
        Assert.Equal("Change", Get<ParticipateService>().RideParticipateCommand.Text);

        // The static service the SignalR module exposes must be the same instance as the one in
        // the IoC container.
        var signalR = Assert.IsType<SignalRService>(ZaldeniaSignalR.Service);
        Assert.Same(Get<SignalRService>(), signalR);
        await Wait.For(() => signalR.ConnectionActive && signalR.LastPingReceived > default(DateTime) ? signalR : null);
        var updates = new List<(object Sender, ISignalRMessage Message)>();
        signalR.OnDataUpdate += (sender, message) => updates.Add((sender, message));
        // The subscription returns over the hub, and handlers receive it with ParticipateService
        // as sender and the status Interested.
        Assert.True(await Get<IRidesApi>().Subscribe(false, Guid.Parse("11111111-1111-4111-8111-111111111111"), ParticipateStatus.Interested, null));
        var update = await Wait.For(() => updates.FirstOrDefault().Message);
        Assert.IsType<ParticipateService>(updates[0].Sender);
        Assert.Equal(ParticipateStatus.Interested, Assert.IsType<OnRideSubscriptionRequest>(update).Status);
    }

    [Fact]
    public async Task The_welcome_message_is_one_of_those_in_the_members_language()
    {
        await using var app = await TalralinDevice.Start("nl");
        // The five English welcome texts, keys 0 to 4.
        var english = Enumerable.Range(0, 5).Select(i => $"WelcomeMessage_{i}".Translate("en")).ToArray();

        var messages = Enumerable.Range(0, 20).Select(_ => Get<WelcomeService>().GetWelcomeMessage()).ToArray();

        Assert.All(messages, message => Assert.Contains(message, english));
        // Twenty picks all come from the English set, because the member's language wins over the
        // Dutch device. More than one distinct text shows the choice varies.
        Assert.True(messages.Distinct().Count() > 1);
    }

    [Fact]
    public async Task Analytics_wait_for_consent_which_replays_them_switches_collection_on_and_is_kept()
    {
        await using var app = await TalralinDevice.Start();
        // Clears the stored consent and turns collection off, so the test starts without consent.
        Preferences.Default.Clear(nameof(FirebaseService));
        var analytics = FirebaseAnalytics.GetInstance(app.Device.Application);
        analytics.SetAnalyticsCollectionEnabled(false);
        var firebase = Get<FirebaseService>();
        var logged = 0;

        // The event and the action are held back until consent: nothing is logged and the counter
        // stays 0.
        firebase.Log(this, "Ride_Shared", "ride-1", LogType.Event);
        firebase.Log(() => logged++);
        Assert.DoesNotContain(analytics.Events, e => e.Name == "Ride_Shared");
        Assert.Equal(0, logged);

        // Consent turns collection on, replays the held event once with "ride-1" as its value and
        // runs the held action. It is stored in Preferences, so a new FirebaseService sees it, and
        // later actions run at once.
        firebase.SetConsent();

        Assert.True(analytics.AnalyticsCollectionEnabled);
        Assert.Equal("ride-1", Assert.Single(analytics.Events, e => e.Name == "Ride_Shared").Parameters.GetString("value"));
        Assert.Equal(1, logged);
        Assert.True(new FirebaseService(Preferences.Default).HasConsent);
        firebase.Log(() => logged++);
        Assert.Equal(2, logged);
    }

    [Fact]
    public async Task Translated_services_fill_their_texts_and_fill_them_again_when_the_members_language_changes()
    {
        await using var app = await TalralinDevice.Start();
        var texts = new RideTexts();
        Assert.Equal("Apply", texts.T_Apply);

        // Changes the signed-in member's language on the server. Reloading the account refills the
        // texts of the existing RideTexts.
        app.Server.Services.GetService<TalralinServer.ClubData>().SignedIn.Language = TalralinServer.LanguageCode.Frysian;
        await Get<LoginService>().Load();

        Assert.Equal("Tapasse", texts.T_Apply);
    }

    [Fact]
    public async Task Filter_helpers_run_their_action_when_set_active_and_fill_the_servers_filter()
    {
        await using var app = await TalralinDevice.Start();
        var filters = new GpxFilesOverviewFilterViewModel();
        var actions = 0;
        // The helper's action counts how often it runs.
        var poi = new PoiFilterHelper(filters, "cafe", "Cafés", helper => actions++);

        poi.Active = true;
        // Setting Active runs the action once; SetActiveWithoutOnAction(false) clears it without
        // running it, which gives (1, false).
        poi.SetActiveWithoutOnAction(false);

        Assert.Equal((1, false), (actions, poi.Active));
        // Turning on the favourites and long filters yields OnlyFavorites true and MinDistance
        // 100, with the other fields null.
        foreach (var filter in filters.Filters.Where(f => f.Id is "favorites" or "long"))
            filter.Active = true;
        var input = filters.CreateFilterInput();
        Assert.Equal((true, null, 100d, null), (input.OnlyFavorites, input.OnlyPublic, input.MinDistance, input.MaxDistance));
    }
}
