/*
 * Starts Android activities and system screens on behalf of shared interaction requests: dialer,
 * mail, maps, calendar, camera, media and document pickers, PDF viewer, printing, store rating,
 * app launching, sharing, app settings, browser and snackbars. Most methods build an Intent and
 * start it only if some installed activity resolves it, so a missing handler usually means nothing
 * happens rather than an exception. Camera and library launches go through activity result
 * launchers exposed by ILauncher, and the captured photo's file is kept in the shared
 * ImageUtils.Photo field. Files handed to other apps are exposed through the package's
 * FileProvider authority with URI read or write grants.
 */
namespace Zaldenia.Android.Base.Mvx.Utils
{
    using Google.Android.Material.Tabs;
    using MvvmCross;
    using AndroidX.Fragment.App;
    using MvvmCross.Navigation;
    using MvvmCross.Platforms.Android;
    using MvvmCross.Platforms.Android.Presenters.Attributes;
    using MvvmCross.Platforms.Android.Views;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Globalization;
    using Microsoft.Maui.Storage;

    using global::Android.App;
    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.Net;
    using global::Android.Print;
    using global::Android.Provider;
    using global::Android.Webkit;
    using AndroidX.ViewPager.Widget;


    using Zaldenia.Android.Base.Abstractions.Modules.Biometrics;
    using Zaldenia.Android.Base.Mvx.Extensions;
    using Zaldenia.Android.Base.Mvx.Managers;
    using Zaldenia.Android.Base.Mvx.Snackbar;
    using Zaldenia.Android.Base.Mvx.Utils;
    using Zaldenia.Android.Utils;
    using Zaldenia.Core;
    using Zaldenia.Core.Commands;
    using Zaldenia.Core.BL.Contracts;
    using Zaldenia.Core.BL;
    using Zaldenia.Core.Common.Contracts;
    using Zaldenia.Core.Services;
    using Zaldenia.Core.Services.Events;

    using Zaldenia.Android.Base.Mvx.Contracts;
    using System.Threading.Tasks;

    using global::Android.App;
    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.Provider;
    using global::Android.Webkit;


    using AndroidX.Core.Content;
    using System.Text.RegularExpressions;
    using System.Security.Permissions;

    using global::Android.Widget;
    using Microsoft.Maui.Devices;
    using Java.IO;
    using AndroidX.Core.Content;
    using File = System.IO.File;
    using Uri = global::Android.Net.Uri;
    using Microsoft.Maui.Storage;
    using Zaldenia.Android.Base.Mvx.Managers;
    using AndroidX.Core.Content;
    
    public static class InteractionUtils
    {
        /// <summary>
        /// Strips every non-digit before building the tel: URI, so "+49 (30) 123" becomes
        /// "tel:4930123" and the leading plus is lost. ActionDial only opens the dialer with the
        /// number filled in, and the user still places the call. An empty or null number, or a
        /// device without telephony, shows a toast instead.
        /// </summary>
        public static void Call(Context context, string number)
        {
            if (!string.IsNullOrEmpty(number))
            {
                var pm = context.PackageManager;

                if (pm.HasSystemFeature(PackageManager.FeatureTelephony))
                {
                    var norm = Regex.Replace(number, @"[^0-9]", "");
                    norm = "tel:" + norm;
                    var callIntent = new Intent(Intent.ActionDial, Uri.Parse(norm));

                    // When no dialer resolves the intent, nothing is started and no message is
                    // shown.
                    if (callIntent.ResolveActivity(pm) != null)
                        context.StartActivity(callIntent);
                }
                else
                {
                    Toast.MakeText(context, "Calling number is not supported", ToastLength.Long).Show();
                }
            }
            else
            {
                Toast.MakeText(context, "Number not available", ToastLength.Long).Show();
            }
        }

        public static void Mail(Context context, string[] to, string subject, string body, string intentTitle = "Mail")
        {
            var email = new Intent(Intent.ActionSend);
            email.PutExtra(Intent.ExtraEmail, to);
            email.PutExtra(Intent.ExtraSubject, subject);
            email.PutExtra(Intent.ExtraText, body);

            // The rfc822 type limits the chooser to apps that handle email messages.
            email.SetType("message/rfc822");

            context.StartActivity(Intent.CreateChooser(email, intentTitle));
        }

        /// <summary>
        /// A non-empty address becomes the URL-escaped map query. Otherwise the coordinates are
        /// formatted with the invariant culture so the decimal separator is a dot; lat 52.5 and lon
        /// 13.4 give "q=52.5,13.4". Either intent starts only if some app resolves it.
        /// </summary>
        public static void Route(Context context, string address, double lat, double lon)
        {
            var pm = context.PackageManager;

            if (!string.IsNullOrEmpty(address))
            {
                var mapIntent =
                    new Intent(Intent.ActionView, Uri.Parse("http://maps.google.co.in/maps?q=" + System.Uri.EscapeDataString(address)));
                if (mapIntent.ResolveActivity(pm) != null)
                    context.StartActivity(mapIntent);
            }
            else
            {
                var mapIntent2 =
                    new Intent(Intent.ActionView, Uri.Parse("http://maps.google.co.in/maps?q=" + lat.ToString(CultureInfo.InvariantCulture).Replace(",", ".") + "," + lon.ToString(CultureInfo.InvariantCulture).Replace(",", ".")));
                if (mapIntent2.ResolveActivity(pm) != null)
                    context.StartActivity(mapIntent2);
            }
        }

        public static void Calendar(ICalendarRequest request)
        {
            // Opens the system insert-event screen prefilled from the request. It starts the
            // activity from the application context instead of an activity, which is why NewTask
            // is set.
            var calendarEvent = new Intent(Intent.ActionInsert);
            calendarEvent.AddFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
            calendarEvent.SetData(CalendarContract.Events.ContentUri);

            long startTime = GetMillisecFromEpoch(request.StartDate);
            long endTime = GetMillisecFromEpoch(request.EndDate);

            // The calendar extras take times as milliseconds since the Unix epoch in UTC.
            calendarEvent.PutExtra("beginTime", startTime);
            calendarEvent.PutExtra("endTime", endTime);
            calendarEvent.PutExtra("allDay", request.AllDay);
            calendarEvent.PutExtra("title", request.Title);
            calendarEvent.PutExtra("description", request.Body);
            calendarEvent.PutExtra("eventLocation", request.Location);
            calendarEvent.PutExtra("_id", request.CalendarItemUniqueIndentifier);

            Context context = global::Android.App.Application.Context;
            PackageManager pm = context.PackageManager;

            if (calendarEvent.ResolveActivity(pm) != null)
            {
                context.StartActivity(calendarEvent);
            }
            else
            {
                // Shown when no app handles the insert intent. The text goes through Translate.
                Toast.MakeText(context, "Android_No_Calendar_Supported".Translate(), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Converts the date to UTC and then subtracts the epoch, so a moment exactly one day after
        /// the epoch gives 86400000. ToUniversalTime treats a date of Unspecified kind as local
        /// time.
        /// </summary>
        private static long GetMillisecFromEpoch(DateTime date)
        {
            return (long)(date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public static void Camera(Context context)
        {
            Camera(context, false);
        }

        /// <summary>
        /// Returns silently when the camera permission is not granted. This method does not ask for
        /// the permission.
        /// </summary>
        public static void Camera(Context context, bool useFront)
        {
            var cameraPermission = global::AndroidX.Core.Content.ContextCompat.CheckSelfPermission(context, global::Android.Manifest.Permission.Camera);
            if (Permission.Granted != cameraPermission)
            {
                return;
            }

            // do stuff with camera
            try
            {
                // The output file is stored in the static ImageUtils.Photo so it stays reachable
                // after the camera app returns. Any failure creating the file stops the method
                // before the camera starts.
                ImageUtils.Photo = ImageUtils.CreateImageFile(context, false);

                // get filepath to write to
                Log("Create file: " + ImageUtils.Photo.Path);
            }
            catch
            {
                Log("Error create file: cannot create file");
                // Error occurred while creating the File
                return;
            }

            // create and launch intent to invoke external camera app
            var camIntent = new Intent(MediaStore.ActionImageCapture);
            // The authority is the package name plus ".fileprovider". It has to match a
            // FileProvider declared for this package, or GetUriForFile throws.
            var uri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", ImageUtils.Photo);

            camIntent.PutExtra(MediaStore.ExtraOutput, uri);

            // These extras only hint at the front camera, and a camera app can ignore them.
            if (useFront)
            {
                camIntent.PutExtra("android.intent.extras.CAMERA_FACING", 1);
                camIntent.PutExtra("android.intent.extras.LENS_FACING_FRONT", 1);

                camIntent.PutExtra("android.intent.extra.USE_FRONT_CAMERA", true);
            }

            // The grants let the camera app write the photo into the content URI.
            camIntent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
            try
            {
                // The camera is launched only when the context implements ILauncher. Otherwise the
                // method ends without starting anything.
                if (context is ILauncher launcher)
                    launcher.CameraLauncher.Launch(camIntent);
            }
            catch (ActivityNotFoundException ex)
            {
                var message = "Android_No_Camera_Activity_Found".Translate();
                Toast.MakeText(context, message, ToastLength.Long)?.Show();
            }
        }

        /// <summary>
        /// Returns true only when the media launcher was handed the request. A context without
        /// ILauncher, or any exception from Launch, yields false.
        /// </summary>
        public static Task<bool> Library(Context context, MediaInteractionRequestEventArgs args)
        {
            try
            {
                if (context is ILauncher launcher)
                {
                    launcher.MediaLauncher.Launch(args.ToJavaObject());
                    return Task.FromResult(true);
                }
            }
            catch
            {
                // ignored
            }
            return Task.FromResult(false);
        }

        /// <summary>
        /// Restricts the system file picker to the request's mime types on Android, then passes
        /// whatever it returns to MediaFileUtils.HandleFileResult together with the request.
        /// </summary>
        public static async Task Documents(MediaInteractionRequestEventArgs args)
        {
            var results = await FilePicker.PickAsync(options: new PickOptions()
            {
                FileTypes = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>()
                {
                    { DevicePlatform.Android, args.MimeTypes }
                })
            });

            MediaFileUtils.HandleFileResult(results, args);
        }

        /// <summary>
        /// Without bytes, the URL is opened in a PDF viewer chooser. With bytes, the data is
        /// written to a new temp file in the external cache directory and shared through the
        /// FileProvider with a read grant, and the URL is not used.
        /// </summary>
        public static void Pdf(Context context, string title, string fileUrl, byte[] bytes = null)
        {
            if (bytes == null)
            {
                var fileUri = Uri.Parse(fileUrl);
                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(fileUri, "application/pdf");
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument);
                context.StartActivity(Intent.CreateChooser(intent, title));
            }
            else
            {
                // CreateTempFile picks a unique name, so each call writes to a new file.
                var f = Java.IO.File.CreateTempFile("temp", ".pdf", context.ExternalCacheDir);
                f.SetReadable(true);

                System.IO.File.WriteAllBytes(f.Path, bytes);

                var fileUri = FileProvider.GetUriForFile(context, context.ApplicationContext.PackageName + ".fileprovider", f);
                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(fileUri, "application/pdf");
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NewDocument | ActivityFlags.GrantReadUriPermission);
                context.StartActivity(Intent.CreateChooser(intent, title));
            }
        }

        /// <summary>
        /// Prints plain text by loading it as HTML into an off-screen WebView. The print job starts
        /// only after the page has finished loading, in PrintWebViewClient.OnPageFinished.
        /// </summary>
        public static void Print(Activity activity, string text)
        {
            var webView = new WebView(activity);
            webView.SetWebViewClient(new PrintWebViewClient(activity));
            // The text is HTML-encoded before line breaks become <br />, so "a<b\r\nc" becomes
            // "a&lt;b<br />c". Reversing the order would encode the inserted tags as well.
            var str = Regex.Replace(System.Net.WebUtility.HtmlEncode(text), @"\r\n?|\n", "<br />");
            var html = "<html><body>" + str + "</body></html>";
            webView.LoadDataWithBaseURL(null, html, "text/HTML", "UTF-8", null);
        }

        /// <summary>
        /// The in-app review flow is tried only once, tracked in the HasReviewShown preference.
        /// Every later call, and any exception, opens the store page instead. The flag is set
        /// before the review is requested, so the flow counts as shown even if requesting it
        /// throws. ReviewManager receives RateAppLegacy as a callback.
        /// </summary>
        public static void Rate(Context context)
        {
            try
            {
                if (HasReviewShown)
                {
                    RateAppLegacy(context);
                    return;
                }

                HasReviewShown = true;
                var manager = new ReviewManager(context as Activity, () => { RateAppLegacy(context); });
                manager.RequestReviewFlow();
            }
            catch
            {
                RateAppLegacy(context);
            }
        }

        /// <summary>
        /// Tries the store app's market URI first and falls back to the web store page when no
        /// activity handles it.
        /// </summary>
        private static void RateAppLegacy(Context context)
        {
            var uri = Uri.Parse("market://details?id=" + context.PackageName);
            var intent = new Intent(Intent.ActionView, uri);
            intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.NewDocument | ActivityFlags.MultipleTask);

            try
            {
                context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                context.StartActivity(new Intent(Intent.ActionView, Uri.Parse("http://play.google.com/store/apps/details?id=" + context.PackageName)));
            }
        }

        /// <summary>
        /// Backed by app preferences, so the value survives restarts.
        /// </summary>
        private static bool HasReviewShown
        {
            get { return Microsoft.Maui.Storage.Preferences.Get("HasReviewShown", false); }
            set { Microsoft.Maui.Storage.Preferences.Set("HasReviewShown", value); }
        }

        /// <summary>
        /// Launches the installed app by package name. When the app has no launch intent, it opens
        /// the app's store listing instead. NewTask lets the start work from a non-activity
        /// context.
        /// </summary>
        public static void OpenApp(Context context, string packageName)
        {
            var pm = context.PackageManager;

            var theIntent = context.PackageManager.GetLaunchIntentForPackage(packageName);
            if (theIntent == null)
            {
                theIntent = new Intent(Intent.ActionView);
                theIntent.SetData(Uri.Parse("market://details?id=" + packageName));
            }
            theIntent.AddFlags(ActivityFlags.NewTask);

            //start the intent
            if (theIntent.ResolveActivity(pm) != null)
                context.StartActivity(theIntent);
        }

        public static async void Share(Context context, string title, string message, string url, byte[] image, string fileName = "share.png")
        {
            var sendIntent = new Intent();
            sendIntent.SetAction(Intent.ActionSend);

            string t = message + (!string.IsNullOrEmpty(url) ? "\n" + url : "");

            sendIntent.PutExtra(Intent.ExtraText, t);

            if (image == null || image.Length == 0)
            {
                sendIntent.SetType("text/plain");
            }
            else
            {
                var extDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                var localPath = Path.Combine(extDir, fileName);
                var file = new Java.IO.File(localPath);
                // The old file is deleted first because FileMode.CreateNew throws when the file
                // already exists.
                if (file.Exists())
                    file.Delete();

                var writer = new FileStream(localPath, FileMode.CreateNew);
                await writer.WriteAsync(image, 0, image.Length);
                writer.Close();

                var uri = FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", new Java.IO.File(localPath));
                sendIntent.PutExtra(Intent.ExtraStream, uri);
                sendIntent.SetType("image/*");
            }

            context.StartActivity(Intent.CreateChooser(sendIntent, title));
        }

        /// <summary>
        /// Opens this app's system details screen, where the user can change its permissions.
        /// NoHistory and ExcludeFromRecents keep that screen out of the back stack and the recents
        /// list.
        /// </summary>
        public static void ShowSettings(Context context)
        {
            Intent intent = new Intent();

            intent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");

            intent.AddCategory(Intent.CategoryDefault);

            intent.SetData(Uri.Parse("package:" + context.PackageName));

            intent.AddFlags(ActivityFlags.NewTask);

            intent.AddFlags(ActivityFlags.NoHistory);

            intent.AddFlags(ActivityFlags.ExcludeFromRecents);

            var pm = context.PackageManager;

            //start the intent

            if (intent.ResolveActivity(pm) != null)
                context.StartActivity(intent);
        }

        public static void Url(Context context, string url)
        {
            if (!url.ToLower().StartsWith("https://") && !url.ToLower().StartsWith("http://"))
                return;

            var pm = context.PackageManager;

            var mapIntent =
            new Intent(Intent.ActionView, Uri.Parse(url));
            if (mapIntent.ResolveActivity(pm) != null)
                context.StartActivity(mapIntent);
        }

        /// <summary>
        /// Starts a print job for the page it hosts once that page finishes loading.
        /// </summary>
        class PrintWebViewClient : WebViewClient
        {
            private readonly Activity _activity;
            private readonly string _jobName;

            public PrintWebViewClient(Activity activity, string jobName = "Document")
            {
                _activity = activity;
                _jobName = jobName;
            }

            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                // Returning false keeps any navigation inside this WebView instead of handing it
                // to another app.
                return false;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                CreateWebPrintJob(view);
            }

            /// <summary>
            /// Hands the WebView's print adapter to the system print service under _jobName, which
            /// defaults to "Document".
            /// </summary>
            private void CreateWebPrintJob(WebView webView)
            {
                var printManager = (PrintManager)_activity.GetSystemService(Context.PrintService);
                var printAdapter = webView.CreatePrintDocumentAdapter(_jobName);
                printManager.Print(_jobName, printAdapter, new PrintAttributes.Builder().Build());
            }
        }

        /// <summary>
        /// Shows a snackbar over the activity's coordinator layout: with the app's own BaseSnackbarLayout when it has one,
        /// else with the message and the command as its action.
        /// </summary>
        public static void Snackbar(Context context, string message, SnackbarDuration duration, ZaldeniaCommand command, object customType)
        {
            // Nothing is shown unless the context is an IBaseActivity with a coordinator layout to
            // anchor the snackbar to.
            if ((context as IBaseActivity)?.SnackbarCoordinatorLayout is not { } view)
                return;

            // Any duration other than Long or Indefinite maps to the short length.
            var length = duration switch
            {
                SnackbarDuration.Long => global::Google.Android.Material.Snackbar.Snackbar.LengthLong,
                SnackbarDuration.Indefinite => global::Google.Android.Material.Snackbar.Snackbar.LengthIndefinite,
                _ => global::Google.Android.Material.Snackbar.Snackbar.LengthShort
            };
            var snackbar = global::Google.Android.Material.Snackbar.Snackbar.Make(view, message, length);

            // The custom layout type is searched starting from the activity's own assembly. It
            // needs a constructor that takes a Context, because Activator passes only that.
            var snackView = GetSnackView(context.GetType().Assembly);
            if (snackView != null)
            {
                var layout = (BaseSnackbarLayout)Activator.CreateInstance(snackView, context);
                // With a custom layout, the command is not set as a snackbar action. It travels in
                // SnackbarData along with the snackbar, and the default content views are removed
                // so only the custom layout shows.
                layout.Data = new SnackbarData(message, command, customType, snackbar);
                snackbar.View.RemoveAllViews();
                snackbar.View.AddView(layout);
            }
            else if (command != null)
            {
                snackbar.SetAction(command.Text, v => command.Execute(customType));
            }

            snackbar.Show();
        }

        /// <summary>
        /// Returns the first subclass of BaseSnackbarLayout in the given assembly, else the first
        /// one found while walking its referenced assemblies in order, else null. Each referenced
        /// assembly is loaded as it is reached. The search repeats for every snackbar because the
        /// result is not cached.
        /// </summary>
        private static TypeInfo GetSnackView(Assembly assembly)
        {
            var result = assembly.DefinedTypes
                .FirstOrDefault(i => i.IsSubclassOf(typeof(BaseSnackbarLayout)));

            if (result == null)
            {
                var assemblyNames = assembly.GetReferencedAssemblies();

                foreach (var assemblyName in assemblyNames)
                {
                    var referencedAssembly = Assembly.Load(assemblyName);
                    result = referencedAssembly.DefinedTypes.FirstOrDefault(i => i.IsSubclassOf(typeof(BaseSnackbarLayout)));
                    if (result != null)
                        break;
                }
            }

            return result;
        }

        private static void Log(string message)
        {
            // Frame 1 is the calling method, so each log line names the method that logged it.
            // Nothing is written when Modules.Debug is null.
            var frame = new System.Diagnostics.StackTrace().GetFrame(1);
            Modules.Debug?.WriteLine(DebugEntity
                    .New($"[{typeof(Zaldenia.Android.Base.Mvx.Utils.InteractionUtils).FullName}][{frame.GetMethod()}] - {message}"));
        }

        /// <summary>
        /// Default prompt texts for fingerprint authentication. AuthenticateBiometrics overrides
        /// Cancel, Fallback and every help text from its request, so these defaults apply only
        /// where other code leaves them unset.
        /// </summary>
        public class FingerprintAuthenticationInfo : IFingerprintAuthenticationInfo
        {

            public string Title { get; set; }

            public string Reason { get; set; }

            public string Cancel { get; set; } = "Cancel";

            public string Fallback { get; set; } = "";

            public string HelpTextPartial { get; set; } = "Only partial fingerprint was detected";

            public string HelpTextMovedTooFast { get; set; } = "The fingerprint image was incomplete due to quick motion";

            public string HelpTextDirty { get; set; } = "The fingerprint image was too noisy due to suspected or detected dirt on the sensor";

            public string HelpTextInsufficient { get; set; } = "The fingerprint image was too noisy due to a detected condition";

            public string HelpTextMovedTooSlow { get; set; } = "The fingerprint image was incomplete due to lack of motion";
        }
    }
}
