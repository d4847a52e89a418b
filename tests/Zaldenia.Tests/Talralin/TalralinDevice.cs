using System.Reflection;
using Android.App;
using Microsoft.Maui.Networking;
using MvvmCross;
using Zaldenia.Core;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Firebase.Analytics;
using Zaldenia.Core.Services;
using Zaldenia.Talralin.Android;
using Zaldenia.Talralin.Core;
using Zaldenia.Talralin.Core.Services;

namespace Zaldenia.Tests.Talralin;

/// <summary>
/// Talralin as its user starts it: the Talralin server stand-in on 127.0.0.1 (the app's setting points at it), the app's process
/// on a new stand-in device in the device language, the app icon tapped; ready once the splash has loaded the modules and the account.
/// </summary>
public sealed class TalralinDevice : IAsyncDisposable
{
    /// <summary>
    /// Captured when the object is constructed so that DisposeAsync can put them back.
    /// </summary>
    private readonly ITranslationController _translations = TranslationControllerWrapper.Instance;
    private readonly Java.Util.Locale _locale = Java.Util.Locale.Default;

    public StandInDevice Device { get; private set; }
    public TalralinServer.Server Server { get; private set; }
    public SplashActivity Splash { get; private set; }
    public static IZaldeniaNavigationService Navigation => Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
    public static T Get<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

    public static async Task<TalralinDevice> Start(string deviceLanguage = "en")
    {
        var app = new TalralinDevice();
        // Clears whatever an earlier test's app left in static state before this one starts.
        await NewProcess();
        TranslationControllerWrapper.Instance = TranslationController<Zaldenia.Talralin.Core.DAL.Translation>.Instance;
        // Set before the device starts, so the app reads this language.
        Java.Util.Locale.Default = new Java.Util.Locale(deviceLanguage);
        // Port 0 lets the OS pick a free port; Url reports the one taken. The app's setting must
        // point at it before the app starts.
        app.Server = await TalralinServer.Server.Start("http://127.0.0.1:0/");
        Settings.ServerUrl = app.Server.Url;
        app.Device = StandInDevice.Start<MainApplication>();
        app.Splash = app.Device.Launch<SplashActivity>();
        // The app is ready only when the splash load has finished and the login holds account
        // data.
        await Wait.For(() => app.Splash.ViewModel?.LoadTask?.IsCompleted == true && Get<LoginService>().HasData ? app : null);
        return app;
    }

    public async ValueTask DisposeAsync()
    {
        await NewProcess();
        await Server.DisposeAsync();
        TranslationControllerWrapper.Instance = _translations;
        Java.Util.Locale.Default = _locale;
    }

    /// <summary>The module registry, the core configuration, the log, the app's controller and the network events are static, shared by the tests' apps: the process ends (its modules unload) and a new one starts without them.</summary>
    private static async Task NewProcess()
    {
        foreach (var module in Modules.GetModules<IModule>())
            await module.TryUnload();
        foreach (var name in new[] { "LoadedModules", "Assemblies" })
        {
            // Private static fields read by reflection. If a name no longer matches, GetValue on a
            // null field throws NullReferenceException.
            var list = (System.Collections.IList)typeof(Modules).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
            lock (list)
                list.Clear();
        }
        typeof(Modules).GetProperty(nameof(Modules.CoreAssembly))!.SetValue(null, null);
        typeof(ZaldeniaCore).GetProperty(nameof(ZaldeniaCore.Configuration))!.SetValue(null, null);
        // Clearing the event backing fields drops handlers left by the earlier app.
        foreach (var (type, name) in new[] { (typeof(LogController), nameof(LogController.OnLog)), (typeof(Connectivity), nameof(Connectivity.ConnectivityChanged)) })
            type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
        Modules.LogService = null;
        AppBaseController.Instance = null;
        ZaldeniaFirebaseAnalytics.FirebaseAnalyticsService = null;
    }
}
