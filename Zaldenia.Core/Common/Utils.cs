/*
 * Static helpers for app start-up, view registration and text checks. EnsureAppHasStarted polls
 * the MvvmCross container every 50 ms until the navigation service and the application are
 * registered. It then opens the splash view model if needed and waits for its load task.
 * EnsureVmIsVisible runs that first, then waits until a view model of the given type exists. On
 * Android, MergeViewModels navigates to an existing instance and then closes its type.
 * LoadViewAssemblies registers each view type against a view model type found in the view's
 * generic base types. The rest strip tag markers, detect HTML, download images and check email
 * syntax.
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.DL.Contracts;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels;
using Zaldenia.Core.ViewModels.Contracts;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;

namespace Zaldenia.Core.Common
{
    public static class Utils
    {
        public static async Task EnsureAppHasStarted(bool androidForceReopen)
        {
            IZaldeniaNavigationService zaldeniaNavigationService;
            do
            {
                // Both polling loops have no time limit and keep waiting until the registration
                // appears.
                zaldeniaNavigationService = Mvx.IoCProvider?.TryResolve(out IZaldeniaNavigationService navigationService) == true ? navigationService : null;
                await Task.Delay(50);
            } while (zaldeniaNavigationService == null);

            IZaldeniaApplication zaldeniaApplication;
            do
            {
                zaldeniaApplication = Mvx.IoCProvider?.TryResolve(out IZaldeniaApplication app) == true ? app : null;
                await Task.Delay(50);
            } while (zaldeniaApplication == null);
            var splashType = zaldeniaApplication.GetSplashVmType();

            if (androidForceReopen)
            {
                // A forced reopen clears the stack and always navigates to splash, even if splash
                // has already loaded.
                zaldeniaNavigationService.ClearStack();
                await zaldeniaNavigationService.Navigate(splashType);
            }
            else if (!StartUpService.HasLoadedSplash && zaldeniaNavigationService.GetViewModel(splashType) == null)
            {
                await zaldeniaNavigationService.Navigate(splashType);
            }

            var viewModel = zaldeniaNavigationService.GetViewModel(splashType);
            if (viewModel is SplashViewModel splashViewModel)
            {
                // Waits while the load task is null or still running; a faulted or cancelled task
                // also counts as completed.
                while (splashViewModel.LoadTask?.IsCompleted != true)
                {
                    await Task.Delay(50);
                }
            }
        }

        public static async Task EnsureVmIsVisible<TViewModel>(bool androidForceReopen = false) where TViewModel : class, IMvxViewModel
        {
            await EnsureAppHasStarted(androidForceReopen);
            var navigationService = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
            while (navigationService.GetViewModel<TViewModel>() == null)
            {
                await Task.Delay(50);
            }
        }

        public static async Task<bool> MergeViewModels<TViewModel>() where TViewModel : class, IMvxViewModel
        {
            // On other platforms this does nothing and reports success.
            if (DeviceInfo.Platform != DevicePlatform.Android) return true;

            try
            {
                var navigationService = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
                var topFragmentViewModel = navigationService.GetViewModel<TViewModel>();
                if (topFragmentViewModel != null)
                {
                    // Navigates to the found instance, then calls Close for that type; any failure
                    // is logged and gives false.
                    await navigationService.Navigate(topFragmentViewModel);
                    await navigationService.Close<TViewModel>();
                    return true;
                }
            }
            catch (Exception exc)
            {
                Modules.AppCenter?.TrackError(exc, LogLevel.Error);
            }
            // Also returned when no instance of the type exists.
            return false;
        }

        public static void LoadViewAssemblies<TViewType>(params Assembly[] assemblies)
        {
            var viewsContainer = Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
            // Only non-abstract subclasses of TViewType are considered; views with no view model
            // type in any generic base are skipped.
            foreach (var i in assemblies.SelectMany(i => i.DefinedTypes.Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(TViewType))).ToArray()).Select(v =>
            {
                Type type = GetViewModelTypeFromType(v);
                if (type == null) return null;
                return new Tuple<Type, Type>(type, v);
            }).Where(t => t != null).ToArray())
            {
                try
                {
                    // Any error from adding a pair is ignored, and the remaining pairs are still
                    // added.
                    viewsContainer.Add(i.Item1, i.Item2);
                }
                catch (Exception) { }
            }
        }

        private static Type GetViewModelTypeFromType(Type type)
        {
            // Takes the first generic argument that derives from MvxViewModel, otherwise walks up
            // the base types. Example: a view deriving from BasePage<HomeViewModel> yields
            // HomeViewModel.
            if (type.IsGenericType && type.GetGenericArguments().Any(t => t.IsSubclassOf(typeof(MvxViewModel))))
            {
                return type.GetGenericArguments().FirstOrDefault(t => t.IsSubclassOf(typeof(MvxViewModel)));
            }
            if (type.BaseType != null) return GetViewModelTypeFromType(type.BaseType);
            return null;
        }

        public static string CleanTags(string text)
        {
            // Removes every "[#...#]" marker. The match is lazy, so "[#a#]x[#b#]" becomes "x"
            // rather than empty. Without Singleline, a marker that spans a line break is left in
            // place.
            var reg = new Regex(@"\[\#.*?\#\]", RegexOptions.Multiline);
            return reg.Replace(text, string.Empty);
        }

        public static bool CheckForHtml(string text)
        {
            // Any tag-like text such as "<b>" or "</p >" counts as HTML, while a lone "<" does
            // not; text must not be null.
            if (Regex.IsMatch(text, @"<(\s*\/?\w+)[^<>]*>"))
                return true;
            return false;
        }

        public static async Task<byte[]> DownloadImage(Uri ImageUri)
        {
            // A new HttpClient is created on each call, and request failures propagate to the
            // caller.
            using var client = new HttpClient();
            using var stream = await client.GetStreamAsync(ImageUri);
            using var memoryStream = new System.IO.MemoryStream();
            await stream.CopyToAsync(memoryStream);
            return memoryStream.ToArray();
        }

        public static bool IsValidEmailAddress(string emailaddress)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(emailaddress)) return false;

                const string emailregex = "^[-!#$%&'*+/0-9=?A-Z^_a-z{|}~](\\.?[-!#$%&'*+/0-9=?A-Z^_a-z{|}~])*@[a-zA-Z0-9](-?[a-zA-Z0-9])*(\\.[a-zA-Z](-?[a-zA-Z0-9])*)+$";
                var emailregexOptimized = new Regex(emailregex);
                return emailregexOptimized.IsMatch(emailaddress);
            }
            catch (Exception)
            {
                // Any exception thrown while matching also gives false.
                return false;
            }
        }
    }
}
