/*
 * Exercises activity behaviour and the interactions service on an app started through
 * AndroidDevice.Start, which each test calls for itself. Each test drives the StandInDevice
 * (insets, keyboard, back, rotation, permission answers, intent results, taps) and then reads back
 * what the app did: view padding, the recorded Events, the navigation stack, the intents it
 * started and the arguments its callbacks got. Results that arrive later are awaited with
 * Wait.For, which is handed a lambda that stays null until the expected state is reached and whose
 * value the test then uses.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Provider;
using Microsoft.Maui.Storage;
using MvvmCross;
using Zaldenia.Core;
using Zaldenia.Core.BL;
using Zaldenia.Core.Commands;
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;
using Xunit;
using Uri = Android.Net.Uri;

namespace Zaldenia.Tests.Android;

public class ActivityTests
{
    /// <summary>
    /// Resolved from the container on every access, not cached in a field, so it follows the
    /// container of the app the running test has just started.
    /// </summary>
    private static IInteractionsService Interactions => Mvx.IoCProvider.Resolve<IInteractionsService>();

    [Fact]
    public async Task An_activity_binds_its_view_model_follows_insets_and_keyboard_and_closes_its_view_model_on_back()
    {
        var (device, home) = await AndroidDevice.Start<TestAndroidApplication>();
        // Renaming only changes the view model's Title; TitleView gets the new text through the
        // binding set up in HomeActivity.CreateUi.
        home.ViewModel.Rename("Rides");
        Assert.Equal("Rides", home.TitleView.Text);

        // Worked values: Root's bottom padding takes the navigation bar inset (90), then the
        // keyboard height (700) replaces it rather than adding to it, which would give 790.
        device.SetInsets(statusBars: 60, navigationBars: 90);
        Assert.Equal(90, home.Root.PaddingBottom);
        device.ShowKeyboard(home.TitleView, 700);
        Assert.Equal(700, home.Root.PaddingBottom);

        var navigation = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
        // DetailActivity becomes current, and its view model has to be on the navigation stack
        // before Back so that its removal below shows that going back closed it.
        Assert.True(await navigation.Navigate<DetailViewModel>());
        var detail = (DetailActivity)device.Current;
        Assert.Contains(detail.ViewModel, navigation.Stack);
        device.Back();

        Assert.Same(home, device.Current);
        // Removal from the stack happens after Back returns, so the lambda gives null while the
        // detail view model is still listed and the wait ends once it is gone.
        await Wait.For(() => navigation.Stack.Contains(detail.ViewModel) ? null : navigation);
        Assert.False(device.InputMethodManager.IsAcceptingText);
        // The expected order shows the status bar height reported again before each keyboard
        // change, so every insets pass calls OnStatusBarHeightChanged, not only a change of
        // height.
        Assert.Equal(["status bar 60", "status bar 60", "keyboard 700", "status bar 60", "keyboard hidden"], home.Events);
    }

    [Fact]
    public async Task A_rotated_screen_keeps_its_view_model_and_stays()
    {
        var (device, _) = await AndroidDevice.Start<TestAndroidApplication>();
        Assert.True(await Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>().Navigate<RideViewModel>());
        var ride = (RideActivity)device.Current;

        // Rotate gives back the new activity instance, and the check below requires the same view
        // model object to be handed to it rather than a new one being created.
        var rotated = (RideActivity)device.Rotate();
        // The pause leaves time for any move away from the rotated RideActivity, such as a return
        // to the splash, to reach device.Current before it is checked.
        await Task.Delay(300);

        Assert.Same(ride.ViewModel, rotated.ViewModel);
        Assert.Same(rotated, device.Current);
    }

    [Fact]
    public async Task Permission_requests_report_what_the_user_granted_for_that_request_only()
    {
        var (device, _) = await AndroidDevice.Start<TestAndroidApplication>();
        var results = new List<PermissionType>();

        // Each request has its own callback; the two requests share one results list only so their
        // order can be checked at the end.
        Interactions.RequestPermission(this, new RequestPermissionEventArgs { PermissionTypes = PermissionType.Camera | PermissionType.ReadFiles, Callback = results.Add });
        // Camera plus ReadFiles maps to two Android permissions: Camera and ReadMediaImages.
        Assert.Equal([Manifest.Permission.Camera, Manifest.Permission.ReadMediaImages], device.PermissionRequest?.Permissions);
        device.AnswerPermissions(Manifest.Permission.Camera, Manifest.Permission.ReadMediaImages);
        await Wait.For(() => results.Count == 1 ? results : null);

        Interactions.RequestPermission(this, new RequestPermissionEventArgs { PermissionTypes = PermissionType.Location, Callback = results.Add });
        Assert.Equal([Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessNetworkState], device.PermissionRequest?.Permissions);
        // Answering with no permissions denies everything in this second request; the expected
        // None shows it does not inherit grants from the first.
        device.AnswerPermissions();
        await Wait.For(() => results.Count == 2 ? results : null);

        // Granting Camera and ReadMediaImages reports WriteFiles as well as the two types asked
        // for.
        Assert.Equal([PermissionType.Camera | PermissionType.ReadFiles | PermissionType.WriteFiles, PermissionType.None], results);
    }

    [Fact]
    public async Task Picked_and_photographed_media_come_back_with_their_bytes()
    {
        var (device, home) = await AndroidDevice.Start<TestAndroidApplication>();
        var picked = new List<MediaInteractionPickedEventArgs>();
        // The date string goes into the EXIF block, and the picked item's DateTime must be read
        // back from it, as the assertion below on (FileName, DateTime) requires.
        var photo = Jpeg("2024:05:01 10:20:30");
        var file = Path.Combine(FileSystem.CacheDirectory, "ride.jpg");
        File.WriteAllBytes(file, photo);

        Interactions.PickMedia(this, "Photo", null, ["image/jpeg"], MediaPickType.Library, picked.Add);
        Assert.Equal(MediaStore.ActionPickImages, device.SystemIntents.Last().Action);
        device.DeliverResult(Result.Ok, new Intent { ClipData = new ClipData([Uri.Parse("file://" + file)]) });
        var item = (await Wait.For(() => picked.FirstOrDefault())).Items.Single();
        Assert.Equal(photo, item.Bytes);
        Assert.Equal(("ride.jpg", new DateTime(2024, 5, 1, 10, 20, 30)), (item.FileName, item.DateTime));

        device.GrantedPermissions.Add(Manifest.Permission.Camera);
        // Camera is granted on the device first so this request can go straight to the capture
        // intent.
        Interactions.PickMedia(this, "Photo", null, ["image/jpeg"], MediaPickType.Camera, picked.Add, useFrontCamera: true);
        var camera = device.SystemIntents.Last();
        // useFrontCamera: true is expected to put 1 in the camera facing extra.
        Assert.Equal((MediaStore.ActionImageCapture, 1), (camera.Action, camera.GetIntExtra("android.intent.extras.CAMERA_FACING", 0)));
        // The app picks the output location and passes it in ExtraOutput; the test writes the
        // photo there before delivering an Ok result with no data.
        var output = (Uri)camera.GetParcelableExtra(MediaStore.ExtraOutput);
        byte[] shot = [0xFF, 0xD8, 0xFF, 0xD9];
        File.WriteAllBytes(output.Path, shot);
        device.DeliverResult(Result.Ok);

        var taken = (await Wait.For(() => picked.ElementAtOrDefault(1))).Items.Single();
        Assert.Equal(shot, taken.Bytes);
        // These bytes carry no EXIF date, so the expected time is when the shot was taken, within
        // the last minute.
        Assert.InRange(taken.DateTime, DateTime.Now.AddMinutes(-1), DateTime.Now);
        // The app deletes its temporary capture file once it has read the bytes.
        Assert.False(File.Exists(output.Path));

        // A result for an intent started through the same launcher but not by PickMedia must reach
        // no pick callback, so the count stays at 2.
        home.IntentLauncher.Launch(new Intent(Intent.ActionOpenDocument));
        device.DeliverResult(Result.Ok);
        Assert.Equal(2, picked.Count);
    }

    [Fact]
    public async Task Interaction_requests_start_the_matching_intents_on_the_device()
    {
        var (device, home) = await AndroidDevice.Start<TestAndroidApplication>();
        var pdf = "%PDF-1.4"u8.ToArray();
        // With HasReviewShown false, the first RateThisApp call shows the in-app review
        // (device.Reviews) and starts no intent, and the second starts the store intent, which
        // makes nine intents from ten calls.
        Preferences.Set("HasReviewShown", false);
        // OpenApp only starts an intent for a package the package manager lists as installed.
        device.PackageManager.InstalledPackages.Add("com.strava");

        Interactions.SendMail(this, "Ride", "Sunday 9:00", "club@talralin.example");
        Interactions.OpenUrl(this, "https://talralin.example/rides", false);
        Interactions.Share(this, "Join us", "https://talralin.example/r/7");
        Interactions.Call(this, "Club", "+31 30 123", showDialog: false);
        Interactions.OpenMap(this, "Start", 0, 0, "Dorpsstraat 1", "3500 AA", "Utrecht", "NL");
        Interactions.OpenPdf(this, "Rules", pdf);
        Interactions.AddToCalendar(this, new CalendarRequest { Title = "Ride", StartDate = DateTime.Now, EndDate = DateTime.Now.AddHours(2) }, ModificationType.Add);
        home.RequestInteraction(new OpenAppInteractionEventArgs { PackageName = "com.strava" });
        Interactions.RateThisApp(this, showDialog: false);
        Interactions.RateThisApp(this, showDialog: false);

        var intents = await Wait.For(() => device.SystemIntents.Count == 9 ? device.SystemIntents : null);
        // Mail, share and PDF go through a chooser, so the intent they carry sits in the chooser's
        // ExtraIntent.
        Intent Chosen(int i) => (Intent)intents[i].GetExtra(Intent.ExtraIntent);
        Assert.Equal(["club@talralin.example"], (string[])Chosen(0).GetExtra(Intent.ExtraEmail));
        Assert.Equal("https://talralin.example/rides", intents[1].Data.ToString());
        Assert.Equal("Join us\nhttps://talralin.example/r/7", Chosen(2).GetStringExtra(Intent.ExtraText));
        // With showDialog false the number goes straight to ActionDial and only its digits are
        // kept: "+31 30 123" becomes tel:3130123.
        Assert.Equal((Intent.ActionDial, "tel:3130123"), (intents[3].Action, intents[3].Data.ToString()));
        // The map query is built from street, postal code and city, URL-encoded; the country and
        // the zero coordinates do not show up in it.
        Assert.EndsWith("maps?q=Dorpsstraat%201%2C%203500%20AA%20Utrecht", intents[4].Data.ToString());
        // The PDF bytes are written to a file, and the viewer intent's Data points at that file.
        Assert.Equal(pdf, File.ReadAllBytes(Chosen(5).Data.Path));
        Assert.Equal((Intent.ActionInsert, "Ride"), (intents[6].Action, intents[6].GetStringExtra("title")));
        Assert.Equal("com.strava", intents[7].GetStringExtra("package"));
        Assert.Equal([home], device.Reviews);
        Assert.StartsWith("market://details?id=", intents[8].Data.ToString());

        var undone = false;
        Interactions.Snackbar(this, "Ride saved", new ZaldeniaCommand(p => undone = true) { Text = "Undo" }, SnackbarDuration.Long);
        // device.Screen() gives the visible text, with text values in quotes.
        Assert.Contains("\"Ride saved\"", device.Screen());
        // Tapping the action runs its command and closes the snackbar, which the next two checks
        // confirm.
        Assert.True(device.Tap("Undo"));
        Assert.True(undone);
        Assert.DoesNotContain("Ride saved", device.Screen());

        Assert.Equal(BiometricType.Face, await Interactions.GetAvailableBiometrics(this));
        Assert.True(await Interactions.AuthenticateWithBiometric(this, BiometricType.Face, info: "Log in"));
        // The info passed as the reason reaches the biometrics module unchanged.
        Assert.Equal("Log in", Modules.GetModule<TestBiometrics>().LastInfo.Reason);

        Modules.GetModule<TestBiometrics>().Silent = true;
        // Silent makes the module's task never complete, so the false has to come from the 300
        // timeout passed here.
        Assert.False(await Interactions.AuthenticateWithBiometric(this, BiometricType.Face, 300));
    }

    /// <summary>A JPEG holding only an EXIF block with the date it was taken.</summary>
    private static byte[] Jpeg(string taken)
    {
        var tiff = new List<byte>("II*\0"u8.ToArray()) { 8, 0, 0, 0, 1, 0, 0x32, 0x01, 2, 0, 20, 0, 0, 0, 26, 0, 0, 0, 0, 0, 0, 0 };
        // The date text is written in ASCII with a closing null byte after it.
        tiff.AddRange(System.Text.Encoding.ASCII.GetBytes(taken + "\0"));
        var app1 = "Exif\0\0"u8.ToArray().Concat(tiff).ToArray();
        // The segment length is big-endian and counts its own two bytes. Worked through: the tiff
        // list is 4 + 22 + 20 = 46 bytes for the 19-character date, app1 is 6 + 46 = 52 bytes, and
        // the length written is 54, as bytes 0 and 54.
        return new byte[] { 0xFF, 0xD8, 0xFF, 0xE1, (byte)((app1.Length + 2) >> 8), (byte)(app1.Length + 2) }.Concat(app1).Concat(new byte[] { 0xFF, 0xD9 }).ToArray();
    }
}
