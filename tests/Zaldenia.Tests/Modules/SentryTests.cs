/*
 * Tests the Sentry module against a local HTTP server that queues the body of every envelope
 * posted to it. The settings attribute sets the minimum level to Warning and the environment to
 * staging. Errors at Error level and errors without a level are expected to arrive, as is the
 * Warning event with its tag and environment. The Info event is expected to be dropped.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Sentry;
using Zaldenia.Tests.Api;
using Zaldenia.Core;
using Zaldenia.Core.Common;
using Zaldenia.Core.Sentry;
using Zaldenia.Core.Sentry.Attributes;
using Xunit;

namespace Zaldenia.Tests.ModuleTests;

/// <summary>The DSN is a setting that the test points at the server it starts.</summary>
public class TestSentryConfigurationAttribute : SentryConfigurationAttribute
{
    /// <summary>
    /// Read through DsnFunc, so the test can set it after its server has started and before the
    /// module loads.
    /// </summary>
    public static string DsnSetting;
    public TestSentryConfigurationAttribute() => DsnFunc = () => DsnSetting;
}

[TestSentryConfiguration(LogLevel = LogLevel.Warning, Environment = "staging")]
public class SentrySettings;

public class SentryTests
{
    [Fact]
    public async Task Errors_and_events_from_the_configured_level_reach_the_sentry_server_and_lower_ones_are_dropped()
    {
        var envelopes = new ConcurrentQueue<string>();
        await using var server = await ApiServer.Start(app =>
        {
            // Request decompression lets gzip-compressed envelope bodies be read back as text.
            app.UseRequestDecompression();
            app.MapPost("/api/1/envelope/", async (HttpRequest request) => envelopes.Enqueue(await new StreamReader(request.Body).ReadToEndAsync()));
        }, services: s => s.AddRequestDecompression());
        // Inserts a public key as user info and appends project id 1. The SDK then posts to
        // /api/1/envelope/, the path mapped above.
        TestSentryConfigurationAttribute.DsnSetting = server.Url.Replace("http://", "http://key@") + "1";

        await TestSetup.Start(typeof(ZaldeniaSentry));
        var sentry = Modules.GetModule<ZaldeniaSentry>();
        sentry.TrackError(new InvalidOperationException("Sync failed"), LogLevel.Error);
        sentry.TrackEvent("Ride_Opened", LogLevel.Warning, new Dictionary<string, string> { { "ride", "ride-7" } });
        sentry.TrackEvent("Ride_Scrolled", LogLevel.Info);
        sentry.TrackError(new InvalidOperationException("Without a level"));
        // Waits up to 10 seconds for queued envelopes to be sent before the assertions read them.
        await SentrySdk.FlushAsync(TimeSpan.FromSeconds(10));

        var all = string.Join("\n", envelopes);
        Assert.Contains("Sync failed", all);
        Assert.Contains("Without a level", all);
        var opened = Assert.Single(envelopes, e => e.Contains("Ride_Opened"));
        Assert.Contains("\"ride\":\"ride-7\"", opened);
        Assert.Contains("\"environment\":\"staging\"", opened);
        Assert.DoesNotContain("Ride_Scrolled", all);
    }
}
