/*
 * Tests the Android notifications module in an app that lists it as a platform module and
 * registers a controller recording each notification it processes. Each test starts the app again
 * after removing the module from the static module registry. Initialize creates the channel and
 * stores the default template only when Play Services is available. Incoming Firebase messages
 * either show a notification, whose tap opens RideNoticeActivity and hands the intent to the
 * notification manager, or reach the controller as silent notifications. Other tests cover token
 * handling and the notification settings utilities.
 */
using System.Reflection;
using Android.App;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Firebase.Messaging;
using MvvmCross;
using Zaldenia.Android.Base.Abstractions.Modules.Notifications;
using Zaldenia.Android.Base.Mvx.Lifecycle;
using Zaldenia.Android.Modules.Notifications;
using Zaldenia.Android.Modules.Notifications.Base;
using Zaldenia.Android.Modules.Notifications.Utils;
using Zaldenia.Core;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Tests.Android;
using Xunit;
using Channel = Zaldenia.Android.Modules.Notifications.Base.NotificationChannel;
using NotificationManager = Zaldenia.Android.Modules.Notifications.NotificationManager;
using Template = Zaldenia.Android.Modules.Notifications.Base.Notification;

namespace Zaldenia.Tests.Notifications;

/// <summary>The app's notification controller, on the core's abstract one.</summary>
public class RideNotificationController : NotificationController
{
    /// <summary>
    /// Items are added under a lock because tests poll Processed through Wait.For while the module
    /// delivers notifications.
    /// </summary>
    public List<INotification> Processed { get; } = [];
    public override string[] GetTags() => [];
    /// <summary>
    /// The dialog variant records the notification the same way as the plain one.
    /// </summary>
    public override Task ProcessNotificationWithDialog(INotification notification) => ProcessNotification(notification);

    public override Task ProcessNotification(INotification notification)
    {
        lock (Processed)
            Processed.Add(notification);
        return Task.CompletedTask;
    }
}

/// <summary>An app that lists the notifications module among its platform modules and registers its controller.</summary>
[TestCoreConfiguration]
public class NotificationsCoreApp : Zaldenia.Core.BaseApplication<AndroidSplashViewModel, Translation>
{
    protected override Type[] GetModuleTypes() => [];
    /// <summary>
    /// No core modules, and NotificationsModule as the only platform module.
    /// </summary>
    protected override Type[] GetPlatformModuleTypes() => [typeof(NotificationsModule)];
    protected override Assembly GetCoreAssembly() => typeof(NotificationsCoreApp).Assembly;
    public override bool ShouldLoadLocalTranslations => true;
    /// <summary>
    /// One controller instance is registered, so the instance the tests resolve is the one the
    /// module passes notifications and tokens to.
    /// </summary>
    protected override void RegisterSingletons() => Register<INotificationController>(new RideNotificationController());
}

public class NotificationsSetup : BaseSetup<NotificationsCoreApp>;

[Application]
public class NotificationsApplication(IntPtr javaReference, JniHandleOwnership transfer) : Zaldenia.Android.Base.Mvx.Lifecycle.BaseApplication<NotificationsSetup, NotificationsCoreApp>(javaReference, transfer)
{
    public override Task LoadModules() => Task.CompletedTask;
}

/// <summary>The screen a notification opens: it hands the tapped notification to the notification manager.</summary>
[Activity]
public class RideNoticeActivity : Activity
{
    protected override async void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // OnCreate is async void, so the activity is not held up while the tapped notification is
        // processed; tests poll the controller instead.
        await NotificationManager.ProcessNotification(Intent);
    }
}

public class NotificationTests
{
    private static Channel Rides => new() { ChannelId = "rides", ChannelName = "Rides" };
    /// <summary>
    /// SmallIcon 7 and ShowClass are read back from the shown notification and the stored default
    /// template.
    /// </summary>
    private static Template RideTemplate => new() { ChannelId = "rides", SmallIcon = 7, ShowClass = typeof(RideNoticeActivity) };

    /// <summary>Starts the app as in a new process: the module registry (static, shared by the tests' apps) forgets the module first.</summary>
    private static async Task<(StandInDevice Device, RideNotificationController Controller, INotifications Module)> Start()
    {
        // Reads the private static LoadedModules list by reflection and removes
        // NotificationsModule from it under a lock on the list. The next app start then loads the
        // module again instead of finding one from an earlier test.
        var loaded = (List<IModule>)typeof(Modules).GetField("LoadedModules", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
        lock (loaded)
            loaded.RemoveAll(m => m is NotificationsModule);
        var (device, _) = await AndroidDevice.Start<NotificationsApplication>();
        return (device, (RideNotificationController)Mvx.IoCProvider.Resolve<INotificationController>(), Modules.GetModule<INotifications>());
    }

    [Fact]
    public async Task The_module_loads_as_a_platform_module_and_initializes_only_with_play_services()
    {
        var (device, controller, module) = await Start();
        Assert.IsType<NotificationManager>(Mvx.IoCProvider.Resolve<IPlatformNotificationController>());

        // Without Play Services, Initialize returns false, no default template is stored and the
        // "rides" channel is not created.
        device.HasPlayServices = false;
        Assert.False(await module.Initialize(device.Application, Rides, RideTemplate));
        Assert.Null(NotificationDataUtils.GetDefaultNotification(device.Application));
        Assert.Null(device.NotificationManager.GetNotificationChannel("rides"));

        device.HasPlayServices = true;
        // With Play Services, the template is stored, the channel exists at default importance,
        // and the device's push token reaches the controller.
        Assert.True(await module.Initialize(device.Application, Rides, RideTemplate));
        Assert.Equal(typeof(RideNoticeActivity), NotificationDataUtils.GetDefaultNotification(device.Application).ShowClass);
        Assert.Equal(("Rides", NotificationImportance.Default), (device.NotificationManager.GetNotificationChannel("rides").Name, device.NotificationManager.GetNotificationChannel("rides").Importance));
        Assert.Equal(device.PushToken, controller.DeviceToken);
    }

    [Fact]
    public async Task A_message_with_a_title_becomes_a_notification_whose_tap_opens_the_screen_with_its_payload()
    {
        var (device, controller, module) = await Start();
        await module.Initialize(device.Application, Rides, RideTemplate);

        // The message carries data id "ride-7" and a title and body. It must be shown on the
        // "rides" channel with small icon 7.
        device.DeliverMessage(new RemoteMessage(new Dictionary<string, string> { ["id"] = "ride-7" }, new RemoteMessage.Notification("Ride tonight", "Start at 19:00")));
        var shown = Assert.Single(device.Notifications);
        Assert.Equal(("Ride tonight", "Start at 19:00", "rides", 7), (shown.Title, shown.Text, shown.ChannelId, shown.SmallIcon));
        // Tapping opens RideNoticeActivity and clears the notification. The controller then gets a
        // BaseNotification whose Id is the "id" data value, "ride-7".
        device.Tap(shown);

        Assert.IsType<RideNoticeActivity>(device.Current);
        Assert.Empty(device.Notifications);
        var opened = Assert.IsType<BaseNotification>(await Wait.For(() => controller.Processed.FirstOrDefault()));
        Assert.Equal(("ride-7", "Ride tonight", "Start at 19:00", "ride-7"), (opened.Id, opened.Title, opened.Body, opened.Data["id"]));
    }

    [Fact]
    public async Task A_data_only_message_goes_to_the_notification_controller_without_a_notification()
    {
        var (device, controller, module) = await Start();
        await module.Initialize(device.Application, Rides, RideTemplate);

        // A message without a notification part shows nothing and reaches the controller as a
        // SilentNotification with its data.
        device.DeliverMessage(new RemoteMessage(new Dictionary<string, string> { ["ride"] = "7" }));

        var silent = Assert.IsType<SilentNotification>(await Wait.For(() => controller.Processed.FirstOrDefault()));
        Assert.Equal("7", silent.Data["ride"]);
        Assert.Empty(device.Notifications);
    }

    [Fact]
    public async Task A_message_with_a_title_before_the_module_is_initialized_goes_to_the_notification_controller()
    {
        var (device, controller, _) = await Start();

        // Before Initialize, even a message with a title is not shown. It arrives as a
        // SilentNotification whose data holds the title under "title", next to the original "ride"
        // entry.
        device.DeliverMessage(new RemoteMessage(new Dictionary<string, string> { ["ride"] = "7" }, new RemoteMessage.Notification("Ride tonight", "Start at 19:00")));

        var silent = Assert.IsType<SilentNotification>(await Wait.For(() => controller.Processed.FirstOrDefault()));
        Assert.Equal(("Ride tonight", "7"), (silent.Data["title"], silent.Data["ride"]));
        Assert.Empty(device.Notifications);
    }

    [Fact]
    public async Task A_new_token_is_stored_and_passed_to_the_notification_controller()
    {
        var (device, controller, _) = await Start();

        // A new token is expected to be stored for the app and passed to the controller.
        device.NewPushToken("token-2");

        Assert.Equal("token-2", NotificationDataUtils.GetToken(device.Application));
        Assert.Equal("token-2", controller.DeviceToken);
    }

    [Fact]
    public async Task Notification_utils_report_what_the_user_allows_and_open_the_settings()
    {
        var (device, _, module) = await Start();
        await module.Initialize(device.Application, Rides, RideTemplate);

        // The default-importance "rides" channel can receive, while the unknown "news" channel
        // reports disabled. Lowering "rides" to None importance stops it receiving, and switching
        // notifications off for the app turns NotificationsEnabled false.
        Assert.True(NotificationUtils.CanReceiveNotifications(device.Application, "rides"));
        Assert.False(NotificationUtils.ChannelEnabled(device.Application, "news"));
        device.NotificationManager.GetNotificationChannel("rides").Importance = NotificationImportance.None;
        Assert.False(NotificationUtils.CanReceiveNotifications(device.Application, "rides"));
        device.NotificationManager.Enabled = false;
        Assert.False(NotificationUtils.NotificationsEnabled(device.Application));

        // Each Open call records a system settings intent. The second-last, for the channel,
        // carries package and channel id extras; the last, for the app, carries the package only.
        NotificationUtils.OpenChannelSettings(device.Application, "rides");
        NotificationUtils.OpenNotificationSettings(device.Application);
        var (channel, app) = (device.SystemIntents[^2], device.SystemIntents[^1]);
        Assert.Equal((Settings.ActionAppNotificationSettings, device.Application.PackageName, "rides"),
            (channel.Action, channel.GetStringExtra(Settings.ExtraAppPackage), channel.GetStringExtra(Settings.ExtraChannelId)));
        Assert.Equal((Settings.ActionAppNotificationSettings, device.Application.PackageName), (app.Action, app.GetStringExtra(Settings.ExtraAppPackage)));
    }
}
