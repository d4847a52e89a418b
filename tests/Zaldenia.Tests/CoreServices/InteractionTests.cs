using Android.App;
using Android.Content;
using Microsoft.Maui.Devices;
using MvvmCross;
using Zaldenia.Core;
using Zaldenia.Core.BL;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;
using Zaldenia.Core.ViewModels;
using Zaldenia.Core.ViewModels.Contracts;
using Xunit;

namespace Zaldenia.Tests.CoreServices;

/// <summary>
/// A bare view model, needed only to call PickMediaWithPermission.
/// </summary>
public class MediaViewModel : ViewModel;

/// <summary>
/// Has no members; the tests only check that this exact instance is passed through.
/// </summary>
public class ActionSheet : IActionSheetViewModel;

/// <summary>Plays the device's answer to started activities: it records the intents.</summary>
public class RecordingDevice : IDevice
{
    public List<Intent> Intents { get; } = [];
    /// <summary>
    /// Records the intent instead of starting an activity, so the test can read its action and
    /// data.
    /// </summary>
    public void StartActivity(Context context, Intent intent) => Intents.Add(intent);
}

public class InteractionTests
{
    /// <summary>Starts the app; the returned list receives every request to the platform, which answers the ones that wait.</summary>
    internal static async Task<(TestSetup, IInteractionsService, List<InteractionRequestEventArgs>)> Start(PermissionType granted = PermissionType.Camera)
    {
        // Every test gets a fresh app, so handlers added here do not carry over.
        var setup = await TestSetup.Start();
        var service = Mvx.IoCProvider.Resolve<IInteractionsService>();
        var requests = new List<InteractionRequestEventArgs>();
        service.OnInteractionRequest += (s, e) =>
        {
            requests.Add(e);
            switch (e)
            {
                // Only timeouts above 1000 ms get an answer. The 200 ms call in the third test is
                // left unanswered so the service's own timeout path runs.
                case AuthenticateWithBiometricsEventArgs b when b.Timeout > 1000: b.Callback(true); break;
                case GetAvailableBioMetricsEventArgs g: g.Callback(BiometricType.Face); break;
                // Answers with the flags both asked for and granted: Camera with Location asked
                // and Camera granted gives Camera.
                case RequestPermissionEventArgs p: p.Callback(granted & p.PermissionTypes); break;
            }
        };
        return (setup, service, requests);
    }

    [Fact]
    public async Task Every_interaction_reaches_the_platform_with_its_arguments()
    {
        var (_, service, requests) = await Start();
        // One failure handler for all calls, checked by reference on each request.
        var failed = new Action<Exception>(e => { });
        var bytes = new byte[] { 1, 2 };
        var sheet = new ActionSheet();
        var snackCommand = new ZaldeniaCommand(p => { });
        var calendar = new CalendarRequest { Title = "Ride" };
        Action<MediaInteractionPickedEventArgs> picked = p => { };

        service.Share(this, "Join", "https://talralin.example", bytes, failed);
        // Call and RateThisApp are passed false here and raise their requests at once; the third
        // test shows them asking first when it is left out.
        service.Call(this, "Club", "+31201234567", false, failed);
        service.SendMail(this, "Subject", "Body", "to@club.example", "cc@club.example", "bcc@club.example", failed);
        service.AddToCalendar(this, calendar, ModificationType.Edit, failed);
        service.OpenMap(this, "Start", 52.3, 4.9, "Dam 1", "1012", "Amsterdam", "NL", failed);
        service.OpenPdf(this, "Route", bytes, "https://talralin.example/r.pdf", "r.pdf", failed);
        service.PlayVideo(this, "Clip", "clip.mp4", bytes, failed);
        service.Print(this, "Sheet", "Text", failed);
        service.Snackbar(this, "Saved", snackCommand, SnackbarDuration.Long, "custom", failed);
        service.RateThisApp(this, false, failed);
        service.OpenActionSheet(this, sheet, failed);
        service.OpenUrl(this, "https://talralin.example", true, failed);
        service.PickMedia(this, "Photo", "Pick", ["image/*"], MediaPickType.Image, picked, false, true, 3, failed);
        Assert.True(await service.AuthenticateWithBiometric(this, BiometricType.Face, 5000, "Unlock", failed));
        Assert.Equal(BiometricType.Face, await service.GetAvailableBiometrics(this, 5000, failed));
        service.CancelBiometrics(this, failed);

        // Every request carries the caller's OnFailed handler.
        Assert.All(requests, r => Assert.Same(failed, r.OnFailed));
        // Checks order as well as count: 16 calls, 16 events in call order. Each lambda matches
        // the expected type and compares a tuple, and a wrong type yields default so the
        // comparison fails.
        Assert.Collection(requests,
            e => Assert.Equal(("Join", "https://talralin.example", bytes), e is ShareInteractionRequestEventArgs a ? (a.Text, a.Url, a.Image) : default),
            e => Assert.Equal(("Club", "+31201234567"), e is CallInteractionRequestEventArgs a ? (a.Name, a.Number) : default),
            e => Assert.Equal(("Subject", "Body", "to@club.example", "cc@club.example", "bcc@club.example"), e is MailInteractionRequestEventArgs a ? (a.Subject, a.Body, a.To, a.CC, a.BCC) : default),
            e => Assert.Equal((calendar, ModificationType.Edit), e is CalendarInteractionRequestEventArgs a ? (a.CalendarRequest, a.ModificationType) : default),
            e => Assert.Equal(("Start", 52.3, 4.9, "Dam 1", "1012", "Amsterdam", "NL"), e is MapInteractionRequestEventArgs a ? (a.Title, a.Lat, a.Long, a.Address, a.PostalCode, a.City, a.Country) : default),
            e => Assert.Equal(("Route", bytes, "https://talralin.example/r.pdf", "r.pdf"), e is PdfInteractionRequestEventArgs a ? (a.Title, a.PdfBytes, a.PdfUrl, a.FileName) : default),
            e => Assert.Equal(("Clip", "clip.mp4", bytes), e is VideoInteractionRequestEventArgs a ? (a.Title, a.FileName, a.Bytes) : default),
            e => Assert.Equal(("Sheet", "Text"), e is PrintInteractionRequestEventArgs a ? (a.Title, a.Text) : default),
            e => Assert.Equal(("Saved", snackCommand, SnackbarDuration.Long, "custom"), e is SnackbarInteractionRequestEventArgs a ? (a.Message, a.Command, a.Duration, a.CustomType) : default),
            e => Assert.IsType<RateInteractionRequest>(e),
            e => Assert.Same(sheet, Assert.IsType<ActionSheetEventArgs>(e).ViewModel),
            e => Assert.Equal(("https://talralin.example", true), e is UrlInteractionRequestEventArgs a ? (a.Url, a.UseExternalBrowser) : default),
            e => Assert.Equal(("Photo", "Pick", "image/*", MediaPickType.Image, picked, false, true, 3), e is MediaInteractionRequestEventArgs a ? (a.Title, a.Body, a.MimeTypes.Single(), a.AllowedTypes, a.OnSuccess, a.ShowCancelButton, a.UseFrontCamera, a.SelectionLimit) : default),
            e => Assert.Equal((BiometricType.Face, 5000, "Unlock"), e is AuthenticateWithBiometricsEventArgs a ? (a.BiometricType, a.Timeout, a.Info) : default),
            e => Assert.IsType<GetAvailableBioMetricsEventArgs>(e),
            e => Assert.IsType<CancelBiometricsEventArgs>(e));
    }

    [Fact]
    public async Task A_granted_permission_is_reported_to_the_listeners_and_the_caller()
    {
        var (_, service, requests) = await Start(PermissionType.Camera);
        var reported = new List<PermissionRequestEventArgs>();
        service.OnPermissionRequest += (s, e) => reported.Add(e);
        var received = PermissionType.None;

        // One call fans out three ways: one platform request, a report of requested and granted
        // flags to OnPermissionRequest listeners, and the granted flags to the caller's Callback.
        service.RequestPermission(this, new RequestPermissionEventArgs { PermissionTypes = PermissionType.Camera | PermissionType.Location, Callback = p => received = p });

        Assert.IsType<RequestPermissionEventArgs>(Assert.Single(requests));
        Assert.Equal((PermissionType.Camera | PermissionType.Location, PermissionType.Camera), (reported.Single().Requested, reported.Single().Granted));
        Assert.Equal(PermissionType.Camera, received);
    }

    [Fact]
    public async Task Call_and_rate_ask_first_and_biometrics_cancel_after_the_timeout()
    {
        var (setup, service, requests) = await Start();

        // Without the flag the call shows a dialog first, and no request reaches the platform
        // until its first command runs.
        service.Call(this, null, "+31201234567");
        // Waits until the presenter has shown a dialog.
        var dialog = await Wait.For(() => setup.Presenter.Shown.OfType<DialogViewModel>().LastOrDefault());
        Assert.Empty(requests);
        dialog.Commands[0].Execute();
        Assert.Equal("+31201234567", Assert.IsType<CallInteractionRequestEventArgs>(Assert.Single(requests)).Number);
        await Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>().Close(dialog);

        service.RateThisApp(this);
        var rate = await Wait.For(() => setup.Presenter.Shown.OfType<DialogViewModel>().LastOrDefault());
        // The second command declines and raises nothing; the first accepts and raises the rating
        // request.
        rate.Commands[1].Execute();
        Assert.Single(requests);
        rate.Commands[0].Execute();
        Assert.IsType<RateInteractionRequest>(requests.Last());

        Assert.False(await service.AuthenticateWithBiometric(this, BiometricType.Touch, 200));
        Assert.IsType<CancelBiometricsEventArgs>(requests.Last());
    }

    [Fact]
    public async Task Picking_media_asks_for_permission_then_offers_what_was_granted()
    {
        var (setup, _, requests) = await Start(PermissionType.Camera);
        var viewModel = new MediaViewModel();

        // Image and video are asked for with only Camera granted. The permission request comes
        // first and asks for Camera alone.
        viewModel.PickMediaWithPermission("Photo", "Pick", ["image/*"], MediaPickType.Image | MediaPickType.Video, p => { });

        Assert.Equal(PermissionType.Camera, Assert.IsType<RequestPermissionEventArgs>(requests[0]).PermissionTypes);
        var dialog = await Wait.For(() => setup.Presenter.Shown.OfType<DialogViewModel>().LastOrDefault());
        // Two pick choices plus a cancel command last; running the second limits the pick to
        // Video.
        Assert.Equal(3, dialog.Commands.Length);
        Assert.IsType<DialogCancelCommand>(dialog.Commands[2]);
        dialog.Commands[1].Execute();
        Assert.Equal(MediaPickType.Video, Assert.IsType<MediaInteractionRequestEventArgs>(requests[1]).AllowedTypes);
    }

    [Fact]
    public async Task Picking_media_without_permission_picks_what_needs_none_or_points_to_the_settings()
    {
        var (setup, _, requests) = await Start(PermissionType.None);
        var viewModel = new MediaViewModel();

        // Nothing granted: Image and Video together go straight to a Video-only pick with no
        // dialog, so Video needs no permission here.
        viewModel.PickMediaWithPermission("Photo", "Pick", null, MediaPickType.Image | MediaPickType.Video, p => { });
        Assert.Equal(MediaPickType.Video, Assert.IsType<MediaInteractionRequestEventArgs>(requests[1]).AllowedTypes);

        // Image alone then ends in the dialog that points to the settings. Its permission request
        // is the third request, and no pick follows.
        viewModel.PickMediaWithPermission("Photo", "Pick", null, MediaPickType.Image, p => { });
        var dialog = await Wait.For(() => setup.Presenter.Shown.OfType<DialogViewModel>().LastOrDefault());
        Assert.Equal("Common_MediaPickPermissionRequired_Title", dialog.Title);
        Assert.Equal(3, requests.Count);
    }

    [Fact]
    public async Task The_browser_sends_a_view_intent_to_the_device_or_asks_the_platform_where_there_is_none()
    {
        var (_, _, requests) = await Start();
        var device = new RecordingDevice();
        // Device and context are static, so the old ones are kept and put back in finally for the
        // other tests.
        var (oldDevice, oldContext) = (Application.Device, Application.Context);
        (Application.Device, Application.Context) = (device, new Application());
        try
        {
            // With a device present, the browser sends one VIEW intent that carries the URL as its
            // data.
            await Zaldenia.Core.Interactions.Browser.OpenAsync("https://talralin.example/ride/7");
            var intent = Assert.Single(device.Intents);
            Assert.Equal(("android.intent.action.VIEW", "https://talralin.example/ride/7"), (intent.Action, intent.Data.ToString()));

            // With an unknown platform no intent is sent; the URL goes to the platform as the only
            // request, with the external launch mode as UseExternalBrowser.
            DeviceInfo.Current = new StandInDeviceInfo { Platform = DevicePlatform.Unknown };
            await Zaldenia.Core.Interactions.Browser.OpenAsync("https://talralin.example", Microsoft.Maui.ApplicationModel.BrowserLaunchMode.External);
            Assert.Single(device.Intents);
            Assert.True(Assert.IsType<UrlInteractionRequestEventArgs>(Assert.Single(requests)).UseExternalBrowser);
        }
        finally
        {
            (Application.Device, Application.Context) = (oldDevice, oldContext);
            // Resets to a default StandInDeviceInfo and not to the instance that was there before.
            DeviceInfo.Current = new StandInDeviceInfo();
        }
    }

    [Fact]
    public async Task Main_thread_work_runs_on_the_device_main_thread_or_inline_without_a_device()
    {
        // On the device the work runs where MAUI's MainThread reports the main thread.
        Assert.True(await Zaldenia.Core.Interactions.MainThread.InvokeOnMainThreadAsync(() => Microsoft.Maui.ApplicationModel.MainThread.IsMainThread));

        DeviceInfo.Current = new StandInDeviceInfo { Platform = DevicePlatform.Unknown };
        try
        {
            var thread = 0;
            // Without a device the action runs inline before the call returns, so the thread id is
            // already set on the next line.
            Zaldenia.Core.Interactions.MainThread.BeginInvokeOnMainThread(() => thread = Environment.CurrentManagedThreadId);
            Assert.Equal(Environment.CurrentManagedThreadId, thread);
        }
        finally
        {
            DeviceInfo.Current = new StandInDeviceInfo();
        }
    }
}
