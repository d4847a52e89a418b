/*
 * Routes interaction requests raised from shared view models to the Android helpers in
 * InteractionUtils. It also holds two standalone helpers: one reconnects a tab strip to its pager
 * after the view is rebuilt, and one formats a map request into a single address line.
 * RequestInteraction checks both the request's Type and the runtime type of its argument object
 * before calling the matching handler. Most handlers only unpack the arguments and forward them.
 * The media and biometric handlers are async void, so their work finishes after RequestInteraction
 * has returned, and results come back only through the callbacks carried in the arguments.
 */
namespace Zaldenia.Android.Base.Mvx.Utils
{
    using Google.Android.Material.Tabs;

    using MvvmCross;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AndroidX.Fragment.App;

    using Zaldenia.Android.Base.Mvx.Contracts;
    using Zaldenia.Android.Base.Mvx.Utils;
    using Zaldenia.Core;
    using Zaldenia.Core.Services;
    using Zaldenia.Core.Services.Events;

    using global::Android.Content;
    using global::Android.Print;
    using global::Android.Views;
    using global::Android.Webkit;

    using MvvmCross.Platforms.Android.Views.ViewPager;
    using AndroidX.Fragment.App;
    using Java.Lang;

    using Microsoft.Maui.Storage;
    using System.Globalization;

    using Microsoft.Maui.ApplicationModel;
    using System.Threading.Tasks;
    using Zaldenia.Core.BL.Contracts;
    using Zaldenia.Core.Common;
    using Zaldenia.Core.Common.Contracts;

    using Microsoft.Maui.Storage;
    using Zaldenia.Android.Base.Mvx.Snackbar;
    using Zaldenia.Android.Base.Mvx.Extensions;
    using Zaldenia.Android.Base.Mvx.Managers;

    public static class CoreUtils
    {
        /// <summary>
        /// Default adapter factory. It starts with an empty fragment list, so the pager has no
        /// pages of its own until something adds them.
        /// </summary>
        private static MvxCachingFragmentStatePagerAdapter CreateMvxCachingFragmentStatePagerAdapter(FragmentManager fragmentManager) => new MvxCachingFragmentStatePagerAdapter(fragmentManager, new List<MvxViewPagerFragmentInfo>());

        /// <summary>
        /// Overload that supplies the default empty adapter for a pager that has none.
        /// </summary>
        public static void TryRestoreTabLayout(FragmentManager fragmentManager, View contentView) => TryRestoreTabLayout(fragmentManager, contentView, CreateMvxCachingFragmentStatePagerAdapter);

        /// <summary>
        /// Finds the first fragment in the manager that implements ITabFragment and uses its
        /// resource ids to locate the pager and the tab layout under contentView. It returns early
        /// without changes when there are no fragments, no such fragment, or either view is
        /// missing. Any exception is reported and swallowed, so a failed restore does not propagate
        /// to the caller.
        /// </summary>
        public static void TryRestoreTabLayout(FragmentManager fragmentManager, View contentView, Func<FragmentManager, MvxCachingFragmentStatePagerAdapter> createAdapterFunc)
        {
            try
            {
                if (fragmentManager.Fragments == null
                    || fragmentManager.Fragments.Count == 0)
                    return;

                if (!(fragmentManager.Fragments.FirstOrDefault(i => i is ITabFragment) is ITabFragment tabFragment))
                    return;

                var tabLayoutResourceId = tabFragment.TabLayoutResourceId;
                var viewPagerResourceId = tabFragment.ViewPagerResourceId;

                var viewPager = contentView.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(viewPagerResourceId);
                var tabLayout = contentView.FindViewById<TabLayout>(tabLayoutResourceId);

                if (viewPager == null
                    || tabLayout == null)
                    return;

                // An adapter already set on the pager is kept, and the factory runs only when it
                // is null, so existing pages are not replaced.
                if (viewPager.Adapter == null)
                    viewPager.Adapter = createAdapterFunc(fragmentManager);

                // Binding the tabs to the pager and then notifying the adapter makes the tab strip
                // rebuild its tabs from the adapter's current pages.
                tabLayout.SetupWithViewPager(viewPager);
                viewPager.Adapter.NotifyDataSetChanged();
            }
            catch (System.Exception e)
            {
                // The error is reported only when the module is set, and it is not rethrown.
                Modules.AppCenter?.TrackError(e, properties: new Dictionary<string, string>
                {
                    {"[Zaldenia.Android.Base.Mvx]", "Error restoring TabLayout" }
                });
            }
        }

        /// <summary>
        /// Joins address, postal code and city into one line. Address "Main St 1", PostalCode
        /// "1234" and City "Town" give "Main St 1, 1234 Town". With no address and only PostalCode
        /// "1234" the result is "1234 " with a trailing space. With all three null or empty the
        /// result is an empty string.
        /// </summary>
        public static string ToAddress(this MapInteractionRequestEventArgs args)
        {
            var address = "";
            // The address uses an empty-string test while postal code and city use whitespace
            // tests, so a whitespace-only address is kept as it is.
            if (!string.IsNullOrEmpty(args.Address))
                address = args.Address;

            if (string.IsNullOrWhiteSpace(args.PostalCode) && string.IsNullOrWhiteSpace(args.City))
                return address;

            // The separator is added only when there is an address and at least one of postal code
            // or city is present.
            if (address.Length > 0)
                address += ", ";

            if (!string.IsNullOrWhiteSpace(args.PostalCode))
                address += args.PostalCode + " ";

            if (!string.IsNullOrWhiteSpace(args.City))
                address += args.City;

            return address;
        }

        public static void RequestInteraction(Context context, InteractionRequestEventArgs e)
        {
            // Each case pairs the enum value with a type test on the argument object. If the type
            // test fails, control falls to the matching plain case further down, which does
            // nothing, so a mismatched request is ignored instead of throwing. Rate and
            // Notification do not test the argument type. Enum values not listed anywhere reach
            // default and throw NotImplementedException.
            switch (e.Type)
            {
                case InteractionType.Mail when e is MailInteractionRequestEventArgs args:
                    Mail(context, args);
                    break;
                case InteractionType.Url when e is UrlInteractionRequestEventArgs args:
                    Url(context, args);
                    break;
                case InteractionType.Share when e is ShareInteractionRequestEventArgs args:
                    Share(context, args);
                    break;
                case InteractionType.Call when e is CallInteractionRequestEventArgs args:
                    Call(context, args);
                    break;
                case InteractionType.Map when e is MapInteractionRequestEventArgs args:
                    Map(context, args);
                    break;
                case InteractionType.Pdf when e is PdfInteractionRequestEventArgs args:
                    Pdf(context, args);
                    break;
                case InteractionType.MediaPicker when e is MediaInteractionRequestEventArgs args:
                    RequestMediaPermissions(context, args);
                    break;
                case InteractionType.Print when e is PrintInteractionRequestEventArgs args:
                    Print(context, args);
                    break;
                case InteractionType.OpenApp when e is OpenAppInteractionEventArgs args:
                    OpenApp(context, args);
                    break;
                case InteractionType.Rate:
                    Rate(context);
                    break;
                case InteractionType.GetAvailableBioMetrics when e is GetAvailableBioMetricsEventArgs args:
                    HasBiometrics(context, args);
                    break;
                case InteractionType.AuthenticateWithBiometrics when e is AuthenticateWithBiometricsEventArgs args:
                    AuthenticateBiometrics(context, args);
                    break;
                // Notification requests are accepted here but get no handler.
                case InteractionType.Notification:
                    break;
                case InteractionType.Video when e is VideoInteractionRequestEventArgs args:
                    Video(context, args);
                    break;
                case InteractionType.Calendar when e is CalendarInteractionRequestEventArgs args:
                    Calendar(args);
                    break;
                case InteractionType.Snackbar when e is SnackbarInteractionRequestEventArgs args:
                    Snackbar(context, args);
                    break;
                // None, SetAppInfo and CancelBiometrics have no handler. The other values in this
                // group catch requests whose argument object failed the type test above.
                case InteractionType.None:
                case InteractionType.SetAppInfo:
                case InteractionType.Mail:
                case InteractionType.Url:
                case InteractionType.Share:
                case InteractionType.Call:
                case InteractionType.Map:
                case InteractionType.Pdf:
                case InteractionType.MediaPicker:
                case InteractionType.Print:
                case InteractionType.OpenApp:
                case InteractionType.GetAvailableBioMetrics:
                case InteractionType.AuthenticateWithBiometrics:
                case InteractionType.CancelBiometrics:
                case InteractionType.Video:
                case InteractionType.Calendar:
                case InteractionType.Snackbar:
                    break;
                default: throw new System.NotImplementedException($"{e.Type} is not implemented as an interaction");
            }
        }


        /// <summary>
        /// Chooses the source from AllowedTypes. Camera alone opens the camera. Library alone opens
        /// the media library, but only if at least one requested mime type is valid. Every other
        /// combination falls back to the document picker: both flags, neither flag, or library with
        /// no valid mime types.
        /// </summary>
        private static async void RequestMediaPermissions(Context context, MediaInteractionRequestEventArgs args)
        {
            if (args.AllowedTypes.HasFlag(MediaPickType.Camera) && !args.AllowedTypes.HasFlag(MediaPickType.Library))
            {
                InteractionUtils.Camera(context, args.UseFrontCamera);
            }
            else if (args.AllowedTypes.HasFlag(MediaPickType.Library) && !args.AllowedTypes.HasFlag(MediaPickType.Camera) && MediaFileUtils.ValidMediaMimeTypes(args.MimeTypes).Length > 0)
            {
                await InteractionUtils.Library(context, args);
            }
            else
            {
                await InteractionUtils.Documents(args);
            }
        }

        public static void Print(Context context, PrintInteractionRequestEventArgs args)
        {
        }

        /// <summary>
        /// Maps the biometrics module's reported type onto the core BiometricType. The result stays
        /// None when the module is missing or reports a value not listed. Only one case runs, so
        /// each |= acts as a plain assignment onto None.
        /// </summary>
        public static async void HasBiometrics(Context context, GetAvailableBioMetricsEventArgs args)
        {
            var bioMetricsType = BiometricType.None;

            var biometric = Modules.GetModule<Zaldenia.Android.Base.Abstractions.Modules.Biometrics.IBiometrics>();
            if (biometric != null)
            {
                switch (await biometric.Biometrics())
                {
                    case Zaldenia.Android.Base.Abstractions.Modules.Biometrics.BiometricType.Touch:
                        bioMetricsType |= BiometricType.Touch;
                        break;
                    case Zaldenia.Android.Base.Abstractions.Modules.Biometrics.BiometricType.Face:
                        bioMetricsType |= BiometricType.Face;
                        break;
                    case Zaldenia.Android.Base.Abstractions.Modules.Biometrics.BiometricType.FaceOrTouch:
                        bioMetricsType |= BiometricType.FaceOrTouch;
                        break;
                }
            }

            // The callback runs on a thread-pool thread, not on the caller's thread.
            await Task.Run(() => { args.Callback.Invoke(bioMetricsType); });
        }

        /// <summary>
        /// Returns without invoking the callback when no biometrics module is registered, so a
        /// caller waiting on it gets no answer in that case.
        /// </summary>
        public static async void AuthenticateBiometrics(Context context, AuthenticateWithBiometricsEventArgs args)
        {
            var biometric = Modules.GetModule<Zaldenia.Android.Base.Abstractions.Modules.Biometrics.IBiometrics>();
            if (biometric == null)
                return;

            // The cancel label and every help text come from the request and replace the defaults
            // of FingerprintAuthenticationInfo. The title is the app's name, and the fallback
            // label is left empty.
            var info = new InteractionUtils.FingerprintAuthenticationInfo
            {
                Title = AppInfo.Name,
                Reason = args.Info,
                Cancel = args.DisplayCancel,
                Fallback = "",
                HelpTextDirty = args.DisplayDirty,
                HelpTextPartial = args.DisplayPartial,
                HelpTextMovedTooFast = args.DisplayMovedTooFast,
                HelpTextInsufficient = args.DisplayInsufficient,
                HelpTextMovedTooSlow = args.DisplayMovedTooSlow
            };

            var bioVerified = await biometric.AuthenticateWithFingerprint(info, args.Timeout);
            args.Callback.Invoke(bioVerified);
        }

        public static void Video(Context context, VideoInteractionRequestEventArgs args)
        {
        }

        public static void Calendar(CalendarInteractionRequestEventArgs args)
        {
            InteractionUtils.Calendar(args.CalendarRequest);
        }

        public static void Map(Context context, MapInteractionRequestEventArgs args)
        {
            // Route uses the formatted address when it is non-empty and falls back to the
            // coordinates only when ToAddress yields an empty string.
            InteractionUtils.Route(context, args.ToAddress(), args.Lat, args.Long);
        }

        public static void Pdf(Context context, PdfInteractionRequestEventArgs args)
        {
            // When the byte array is non-null, Pdf writes it to a temporary file and does not use
            // the URL.
            InteractionUtils.Pdf(context, args.Title, args.PdfUrl, args.PdfBytes);
        }

        public static void Rate(Context context)
        {
            InteractionUtils.Rate(context);
        }

        public static void OpenApp(Context context, OpenAppInteractionEventArgs args)
        {
            InteractionUtils.OpenApp(context, args.PackageName);
        }

        public static void Share(Context context, ShareInteractionRequestEventArgs args)
        {
            // The chooser title is fixed and not taken from the request.
            InteractionUtils.Share(context, "Share", args.Text, args.Url, args.Image);
        }

        public static void Call(Context context, CallInteractionRequestEventArgs args)
        {
            InteractionUtils.Call(context, args.Number);
        }

        public static void Mail(Context context, MailInteractionRequestEventArgs args)
        {
            // The single recipient is wrapped in an array because the email extra is read as a
            // list of addresses.
            InteractionUtils.Mail(context, new[] { args.To }, args.Subject, args.Body);
        }

        public static void Url(Context context, UrlInteractionRequestEventArgs args)
        {
            InteractionUtils.Url(context, args.Url);
        }

        public static void Snackbar(Context context, SnackbarInteractionRequestEventArgs args)
        {
            InteractionUtils.Snackbar(context, args.Message, args.Duration, args.Command, args.CustomType);
        }
    }
}
