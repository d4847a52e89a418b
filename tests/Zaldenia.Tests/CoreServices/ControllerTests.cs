/*
 * Tests the framework controllers through small app-side subclasses. Calendar and
 * local-notification requests are kept in the data cache and raised as events for the platform.
 * Files are stored by name, connectivity changes and background transitions are announced, a
 * stored account's language drives translations, and loaded translations are saved to the
 * database. Several controllers are singletons or raise static events, so tests unsubscribe and
 * restore shared state in finally blocks.
 */
using Microsoft.Maui.Networking;
using MvvmCross;
using Zaldenia.Core;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.DL;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;
using Zaldenia.Core.ViewModels;
using Xunit;

namespace Zaldenia.Tests.CoreServices;

/// <summary>The notification controller of an app: what the framework leaves abstract does nothing here.</summary>
public class RideNotificationController : NotificationController
{
    public override string[] GetTags() => ["rides"];
    public override Task ProcessNotification(INotification notification) => Task.CompletedTask;
    public override Task ProcessNotificationWithDialog(INotification notification) => Task.CompletedTask;
}

public class TestAppController : AppBaseController;

/// <summary>
/// Dialogs marked with CanCloseOnBackground are expected to close when the app goes to the
/// background; a plain DialogViewModel stays open.
/// </summary>
[Dialog(CanCloseOnBackground = true)]
public class RideReminderViewModel : ViewModel;

public class RiderAccount : IEntity, IAccount
{
    public string Id { get; set; }
    public string DisplayName { get; set; }
    public bool NotificationsEnabled { get; set; }
    public string LanguageCode { get; set; }
    public bool IgnoreDeviceLanguage { get; set; }
}

/// <summary>
/// The base account controller, used unchanged, with RiderAccount as the stored entity.
/// </summary>
public class RiderAccountController : BaseAccountController<RiderAccount>;

public class ControllerTests
{
    [Fact]
    public async Task Calendar_requests_are_kept_in_the_cache_and_handed_to_the_platform()
    {
        await TestSetup.Start(typeof(FileBase));
        var requests = new List<CalendarInteractionRequestEventArgs>();
        // Acts as the platform: it records each calendar request and gives it a platform id when
        // it has none, such as "event-1" on the first call.
        Mvx.IoCProvider.Resolve<IInteractionsService>().OnInteractionRequest += (s, e) =>
        {
            if (e is CalendarInteractionRequestEventArgs c)
            {
                requests.Add(c);
                c.CalendarRequest.PlatformUniqueIdentifier ??= "event-" + requests.Count;
            }
        };
        var controller = CalendarRequestController.Instance;
        await controller.Init();
        // A fresh key keeps this test's entries apart from anything else in the cache.
        var key = Guid.NewGuid().ToString();
        CalendarRequest[] Stored() => Modules.DataCache.GetItems<CalendarRequest>().Where(c => c.CalendarItemUniqueIndentifier == key).ToArray();

        controller.SaveCalendarRequest(new CalendarRequest { CalendarItemUniqueIndentifier = key, Title = "Sunday ride" });
        // Saving the same key twice is expected to raise Add and then Edit, leaving one entry with
        // the newer title that still holds "event-1".
        controller.SaveCalendarRequest(new CalendarRequest { CalendarItemUniqueIndentifier = key, Title = "Sunday ride, later" });
        // A second Init raises no request for the stored entry; the list stays at Add and Edit.
        await controller.Init();

        Assert.Equal(new[] { ModificationType.Add, ModificationType.Edit }, requests.Select(r => r.ModificationType));
        Assert.Equal(("Sunday ride, later", "event-1"), (Stored().Single().Title, Stored().Single().PlatformUniqueIdentifier));
        Assert.True(controller.HasCalendarRequest("event-1"));

        controller.DeleteCalendarRequest(new CalendarRequest { CalendarItemUniqueIndentifier = key });
        Assert.Equal(ModificationType.Delete, requests.Last().ModificationType);
        Assert.Empty(Stored());
        Assert.False(controller.HasCalendarRequest(key));
        // Deleting a key that is no longer stored throws InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => controller.DeleteCalendarRequest(new CalendarRequest { CalendarItemUniqueIndentifier = key }));
    }

    [Fact]
    public async Task Local_notifications_are_kept_in_the_cache_and_handed_to_the_platform()
    {
        await TestSetup.Start(typeof(FileBase));
        var controller = new RideNotificationController();
        var events = new List<string>();
        EventHandler<IRegisterNotification> registered = (s, n) => events.Add("register " + n.Title), unregistered = (s, n) => events.Add("unregister " + n.Title);
        EventHandler deletedAll = (s, e) => events.Add("delete all");
        // These events are static, so the handlers are removed in finally to keep them away from
        // other tests.
        NotificationController.OnRegisterLocalNotification += registered;
        NotificationController.OnUnregisterLocalNotification += unregistered;
        NotificationController.OnDeleteAllLocalNotifications += deletedAll;
        try
        {
            var id = Guid.NewGuid().ToString();
            controller.RegisterLocalNotification(new RegisterNotification { Id = id, Title = "Ride at 9" });
            // The same id replaces the earlier notification and raises another register event.
            controller.RegisterLocalNotification(new RegisterNotification { Id = id, Title = "Ride at 10" });
            controller.RegisterLocalNotification(new RegisterNotification { Id = id + "-2", Title = "Ride on Monday" });
            Assert.Equal("Ride at 10", controller.GetNotifications().Single(n => n.Id == id).Title);

            // Ids match regardless of case: the upper-case id removes the lower-case entry and
            // leaves the "-2" one.
            controller.UnregisterLocalNotification(new RegisterNotification { Id = id.ToUpper(), Title = "Ride at 10" });
            Assert.DoesNotContain(controller.GetNotifications(), n => n.Id == id);
            Assert.Contains(controller.GetNotifications(), n => n.Id == id + "-2");

            controller.DeleteAllLocalNotifications();
            Assert.Empty(controller.GetNotifications());
            // Each call raises exactly one event, in call order.
            Assert.Equal(new[] { "register Ride at 9", "register Ride at 10", "register Ride on Monday", "unregister Ride at 10", "delete all" }, events);
        }
        finally
        {
            NotificationController.OnRegisterLocalNotification -= registered;
            NotificationController.OnUnregisterLocalNotification -= unregistered;
            NotificationController.OnDeleteAllLocalNotifications -= deletedAll;
        }
    }

    [Fact]
    public void Files_are_saved_read_and_deleted_by_name()
    {
        var name = "route-" + Guid.NewGuid();

        Assert.True(FileController.SaveFile(name, [1, 2, 3]));
        Assert.Equal(new byte[] { 1, 2, 3 }, FileController.GetFile(name));
        // An empty array is refused with false.
        Assert.False(FileController.SaveFile(name, []));

        FileController.DeleteFile(name);
        // A missing file reads as null.
        Assert.Null(FileController.GetFile(name));
    }

    [Fact]
    public async Task Losing_and_finding_the_network_is_told_to_the_app()
    {
        await TestSetup.Start();
        var changes = new List<AppConnectivityChangedEventArgs>();
        EventHandler<AppConnectivityChangedEventArgs> changed = (s, e) => changes.Add(e);
        ConnectionController.Instance.OnConnectionChanged += changed;
        try
        {
            Connectivity.NetworkAccess = NetworkAccess.None;
            Assert.False(await ConnectionController.Instance.IsConnected());
            Connectivity.NetworkAccess = NetworkAccess.ConstrainedInternet;
            // ConstrainedInternet counts as connected; each switch raises one change whose title
            // is a translation key.
            Assert.True(await ConnectionController.Instance.IsConnected());
        }
        finally
        {
            ConnectionController.Instance.OnConnectionChanged -= changed;
            // Internet is restored only after unsubscribing, so that change is not counted.
            Connectivity.NetworkAccess = NetworkAccess.Internet;
        }

        Assert.Equal(new[] { (false, "Common_NoInternet"), (true, "Common_InternetAvailable") }, changes.Select(c => (c.IsConnected, c.Title)));
    }

    [Fact]
    public async Task Going_to_the_background_is_told_and_closes_the_dialogs_that_allow_it()
    {
        var setup = await TestSetup.Start();
        var navigation = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
        var controller = new TestAppController();
        var events = new List<string>();
        controller.OnEnteredBackground += (s, e) => events.Add("background");
        controller.OnEnteredForeground += (s, e) => events.Add("foreground");
        await navigation.Navigate(new DialogViewModel("Title", "Body"));
        await navigation.Navigate<RideReminderViewModel>();

        // The call goes through the static instance, yet the local controller's IsInBackground and
        // events follow it.
        AppBaseController.Instance.OnEnterBackground();
        try
        {
            Assert.True(controller.IsInBackground);
            // Dialogs close asynchronously, so the test polls until RideReminderViewModel is gone.
            await Wait.For(() => navigation.GetViewModel<RideReminderViewModel>() == null ? events : null);
            Assert.NotNull(navigation.GetViewModel<DialogViewModel>());
        }
        finally
        {
            // Foreground is restored in finally so later tests do not start in the background.
            AppBaseController.Instance.OnEnterForeground();
        }
        Assert.False(controller.IsInBackground);
        Assert.Equal(new[] { "background", "foreground" }, events);
    }

    [Fact]
    public async Task The_account_is_kept_in_the_database_and_its_language_is_used_for_translations()
    {
        await TestSetup.Start(typeof(FileBase));
        var controller = new RiderAccountController();
        var changes = 0;
        controller.OnAccountChanged += (s, e) => changes++;
        try
        {
            await controller.Logout();
            Assert.False(controller.IsLoggedIn);

            controller.CurrentAccount = new RiderAccount { Id = "rider-1", DisplayName = "Anna", LanguageCode = "en" };
            await controller.Save();

            // A new controller becomes BaseAccountControllerHolder.Instance and reads the saved
            // account back from the database.
            var restarted = new RiderAccountController();
            Assert.Same(restarted, BaseAccountControllerHolder.Instance);
            Assert.Equal("Anna", restarted.CurrentAccount.DisplayName);
            // The logged-in account's LanguageCode "en" wins over the current language; after
            // logout the default text returns.
            Assert.Equal("Close", "Common_Close".Translate());

            await restarted.Logout();
            Assert.False(new RiderAccountController().IsLoggedIn);
            Assert.Equal("Sluiten", "Common_Close".Translate());
            Assert.Equal(2, changes);
        }
        finally
        {
            // The holder is shared, so it is cleared for later tests.
            BaseAccountControllerHolder.Instance = null;
        }
    }

    [Fact]
    public async Task Translations_loaded_from_the_app_are_saved_to_the_database()
    {
        await TestSetup.Start(typeof(FileBase));
        var translations = Mvx.IoCProvider.Resolve<ITranslationService>();
        // Emptying the table and resetting the controller leaves only the file's translations
        // afterwards.
        Modules.Database.ClearTable<Translation>();
        Mvx.IoCProvider.Resolve<IZaldeniaApplication>().TranslationController.Reset();

        await translations.LoadLocalTranslations("Translates.Json");

        Assert.Equal(3, Modules.Database.GetItems<Translation>().Count());
        Assert.Equal("Hallo", "Common_Hello".Translate());
    }

    [Fact]
    public async Task Translations_that_replace_the_old_ones_are_saved_and_used()
    {
        await TestSetup.Start(typeof(FileBase));
        var controller = TranslationController<Translation>.Instance;
        var old = controller.GetTranslations();
        try
        {
            // With true the list replaces all stored translations, so the table holds this single
            // row.
            await controller.LoadLocalTranslations([new Translation { Key = "Ride_Start", LanguageCode = "nl", Value = "Vertrek" }], true);

            Assert.Equal("Vertrek", Assert.Single(Modules.Database.GetItems<Translation>()).Value);
            Assert.Equal("Vertrek", "Ride_Start".Translate());
        }
        finally
        {
            // Puts back the translations read before the test, again by replacing them.
            await controller.LoadLocalTranslations(old, true);
        }
    }
}
