/*
 * Runs delegates on the UI thread through MAUI's MainThread. When the device platform reports as
 * Unknown, each delegate runs inline on the calling thread instead. Every overload follows the
 * same pattern: check the platform, then either invoke the delegate directly or forward it to the
 * matching MAUI method.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Devices;
using MAIN = Microsoft.Maui.ApplicationModel.MainThread;

namespace Zaldenia.Core.Interactions
{
    public class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            // On the inline path the action has finished before this method returns, whereas the
            // MAUI call only queues it.
            if (IsWindows)
                action.Invoke();
            else
                MAIN.BeginInvokeOnMainThread(action);
        }

        public static async Task InvokeOnMainThreadAsync(Action action)
        {
            if (IsWindows)
                action.Invoke();
            else
                await MAIN.InvokeOnMainThreadAsync(action);
        }

        public static async Task<T> InvokeOnMainThreadAsync<T>(Func<T> action)
        {
            if (IsWindows)
                return action.Invoke();
            else
                return await MAIN.InvokeOnMainThreadAsync(action);
        }

        public static async Task InvokeOnMainThreadAsync(Func<Task> action)
        {
            if (IsWindows)
                await action.Invoke();
            else
                await MAIN.InvokeOnMainThreadAsync(action);
        }

        public static async Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> action)
        {
            if (IsWindows)
                return await action.Invoke();
            else
                return await MAIN.InvokeOnMainThreadAsync(action);
        }

        /// <summary>
        /// Uses the same platform test as Browser and evaluates it on every call.
        /// </summary>
        private static bool IsWindows => DeviceInfo.Platform == DevicePlatform.Unknown;
    }
}
