/*
 * Hosts a minimal ASP.NET Core app on the loopback address for tests. Start builds a slim host
 * with no log providers, lets the caller add services, endpoints and listen options, then starts
 * the host and reads back the bound address. Port 0 lets the OS pick a free port, so the real
 * address is known only after StartAsync.
 */
using System.Net;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;

namespace Zaldenia.Tests.Api;

/// <summary>A server the test starts on 127.0.0.1 with a free port; Url ends with "/".</summary>
public sealed class ApiServer : IAsyncDisposable
{
    private WebApplication _app;

    public string Url { get; private set; }

    public IServiceProvider Services => _app.Services;

    public static async Task<ApiServer> Start(Action<WebApplication> map, Action<ListenOptions> listen = null, Action<IServiceCollection> services = null)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        services?.Invoke(builder.Services);
        // When listen is null the endpoint keeps Kestrel's default plain HTTP setup; the pinning
        // test passes an HTTPS setup here.
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 0, o => listen?.Invoke(o)));
        var server = new ApiServer { _app = builder.Build() };
        map(server._app);
        await server._app.StartAsync();
        server.Url = server._app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/";
        return server;
    }

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    /// <summary>Each test run starts, like a fresh install, without query files cached by an earlier run.</summary>
    [ModuleInitializer]
    internal static void ClearQueryStorage()
    {
        var folder = Path.Combine(FileSystem.CacheDirectory, "QueryStorage");
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }
}
