/*
 * Checks the Android start path from end to end. Starting the test application runs the setup,
 * which must register the base view presenter, the Serilog logger factory and the application
 * itself in the MvvmCross container, and must send logged messages on to Android's log. Launching
 * the splash activity must then load the modules, destroy the splash and leave the home activity
 * as the only and current activity.
 */
using Android.App;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.Presenters;
using Serilog.Extensions.Logging;
using Zaldenia.Android.Base.Abstractions.Modules.Biometrics;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Android.Base.Mvx.ViewPresenters;
using Zaldenia.Core;
using Xunit;

namespace Zaldenia.Tests.Android;

public class StartTests
{
    [Fact]
    public async Task The_application_runs_the_setup_and_the_splash_loads_the_modules_and_shows_the_first_screen()
    {
        var logged = new List<string>();
        // Collects every message written to the Android log, so the test can show that a logger
        // made by the container's factory ends up there.
        global::Android.Util.Log.Written += (priority, tag, message) => logged.Add(message);

        var device = StandInDevice.Start<TestAndroidApplication>();

        Assert.IsType<BaseViewPresenter>(Mvx.IoCProvider.Resolve<IMvxViewPresenter>());
        Assert.Same(typeof(TestAndroidApplication).Assembly, Modules.CoreAssembly);
        Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger("Start").LogInformation("Setup done");
        Assert.IsType<SerilogLoggerFactory>(Mvx.IoCProvider.Resolve<ILoggerFactory>());
        Assert.Contains("Setup done", logged);

        var splash = device.Launch<SplashActivity>();
        // The home activity appears asynchronously once the splash has loaded the modules, so the
        // test polls until it is the device's current activity.
        var home = await Wait.For(() => device.Current as HomeActivity);

        Assert.True(splash.IsDestroyed);
        Assert.Equal([home], device.Activities);
        Assert.Same(home, Platform.CurrentActivity);
        Assert.Equal("Home", home.TitleView.Text);
        Assert.Same(device.Application, Mvx.IoCProvider.Resolve<IBaseApplication>());
        // The biometrics module may register after the home screen shows, so this is polled as
        // well.
        Assert.IsType<TestBiometrics>(await Wait.For(() => Modules.GetModule<IBiometrics>()));
    }
}
