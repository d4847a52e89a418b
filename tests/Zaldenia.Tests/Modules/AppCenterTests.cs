/*
 * Tests the App Center module. Loading takes the app secret from the AppcenterConfiguration
 * attribute in the given assembly: the debug key when Modules.IsDebug is set, the release key
 * otherwise. The module starts the Crashes and Analytics services. TrackError and TrackEvent are
 * forwarded to them with their properties and attachments.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Zaldenia.Core;
using Zaldenia.Core.AppCenter;
using Zaldenia.Core.AppCenter.Attributes;
using Zaldenia.Core.Common;
using Microsoft.Maui.Devices;
using Xunit;

namespace Zaldenia.Tests.ModuleTests;

[AppcenterConfiguration(AppcenterKey = "release-key", DebugAppcenterKey = "debug-key")]
public class AppCenterSettings;

public class AppCenterTests
{
    [Fact]
    public async Task The_module_starts_with_the_debug_key_when_debugging_and_tracks_errors_and_events()
    {
        // IsDebug is a static flag, so it is cleared in finally even if the start throws, and
        // later tests see the release setting.
        Modules.IsDebug = true;
        try
        {
            await TestSetup.Start(typeof(ZaldeniaAppCenter));
        }
        finally
        {
            Modules.IsDebug = false;
        }
        Assert.Equal("debug-key", Microsoft.AppCenter.AppCenter.AppSecret);
        Assert.Equal([typeof(Crashes), typeof(Analytics)], Microsoft.AppCenter.AppCenter.Services);

        var appCenter = Modules.GetModule<ZaldeniaAppCenter>();
        var error = new InvalidOperationException("Sync failed");
        var properties = new Dictionary<string, string> { { "ride", "ride-7" } };
        var attachment = ErrorAttachmentLog.AttachmentWithText("trace", "trace.txt");
        appCenter.TrackError(error, LogLevel.Error, properties, attachment);
        appCenter.TrackEvent("Ride_Opened", LogLevel.Info, properties);

        // The error must be recorded once, carrying the very same properties dictionary and the
        // given attachment.
        var tracked = Assert.Single(Crashes.Errors, e => e.Exception == error);
        Assert.Same(properties, tracked.Properties);
        Assert.Equal([attachment], tracked.Attachments);
        Assert.Contains(("Ride_Opened", properties), Analytics.Events);
    }

    [Fact]
    public async Task Without_debugging_the_module_starts_with_the_release_key()
    {
        // Loads a new module directly with TryLoad against this assembly, where AppCenterSettings
        // supplies both keys; with IsDebug false the release key must be used.
        Assert.True(await new ZaldeniaAppCenter(DeviceInfo.Current).TryLoad(typeof(AppCenterSettings).Assembly, Modules.DependencyResolver));
        Assert.Equal("release-key", Microsoft.AppCenter.AppCenter.AppSecret);
    }
}
