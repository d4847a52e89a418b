// Stand-in for the Talralin server: the GraphQL API at "graphql" and the SignalR hub at "hub", on ASP.NET Core at the address it is given
// (127.0.0.1 in the app's settings; port 0 takes a free port).
using System.Net;
using GraphQL;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace TalralinServer;

public sealed class Server : IAsyncDisposable
{
    private WebApplication _app;

    /// <summary>Where it listens; ends with "/".</summary>
    public string Url { get; private set; }

    public IServiceProvider Services => _app.Services;

    public static async Task<Server> Start(string url, string dataFile = null)
    {
        var uri = new Uri(url);
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Parse(uri.Host), uri.Port));
        builder.Services.AddSingleton(ClubData.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
        builder.Services.AddSingleton<MessageLog>();
        builder.Services.AddSignalR().AddNewtonsoftJsonProtocol();
        builder.Services.AddGraphQL(b => b.AddAutoSchema<Query>(s => s.WithMutation<Mutation>()).AddSystemTextJson());

        var server = new Server { _app = builder.Build() };
        server._app.UseGraphQL("/graphql");
        server._app.MapHub<TalralinHub>("/hub");
        await server._app.StartAsync();
        server.Url = server._app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/";
        return server;
    }

    public ValueTask DisposeAsync() => _app.DisposeAsync();
}
