/*
 * Wraps MAUI's Browser.OpenAsync. When the device platform reports as Unknown, URLs go to the
 * resolved IInteractionsService instead. Each Uri overload converts the Uri to a string and
 * forwards it to the matching string overload. On the service path, launch modes reduce to a
 * single flag that is true only for External.
 */
using Zaldenia.Core.Services;
using Zaldenia.Core.Services.Events;
using static Zaldenia.Core.Modules;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Threading.Tasks;

namespace Zaldenia.Core.Interactions
{
    public static class Browser
    {
        public static async Task OpenAsync(string uri)
        {
            // No launch mode is given here, so the external flag passed to OpenUrl is false.
            if (IsWindows)
                InteractionsService.OpenUrl(null, uri, false);
            else
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(uri);
        }

        public static async Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (IsWindows)
                InteractionsService.OpenUrl(null, uri, launchMode == BrowserLaunchMode.External);
            else
                await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(uri, launchMode);
        }

        public static async Task<bool> OpenAsync(string uri, BrowserLaunchOptions options)
        {
            // On the service path OpenUrl returns no result to check, and the method reports true.
            if (IsWindows)
                InteractionsService.OpenUrl(null, uri, options.LaunchMode == BrowserLaunchMode.External);
            else
                return await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(uri, options);
            return true;
        }

        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri.ToString());
        }

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            return OpenAsync(uri.ToString(), launchMode);
        }

        public static async Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            return await OpenAsync(uri.ToString(), options);
        }

        /// <summary>
        /// Evaluated on every call; an Unknown platform selects the service path.
        /// </summary>
        private static bool IsWindows => DeviceInfo.Platform == DevicePlatform.Unknown;
        /// <summary>
        /// Resolved on every use rather than cached.
        /// </summary>
        private static IInteractionsService InteractionsService => DependencyResolver.Resolve<Services.IInteractionsService>();
    }
}
