// Runs the Talralin server stand-in on its own: dotnet run --project stubs/TalralinServer -- <address, e.g. the app's ServerUrl>
using TalralinServer;

if (args.Length == 0)
{
    Console.Error.WriteLine("Usage: TalralinServer <address to listen on, e.g. the ServerUrl of the app's Settings.Json>");
    return 1;
}

await using var server = await Server.Start(args[0]);
Console.WriteLine("Talralin server stand-in at " + server.Url + " (GraphQL at graphql, SignalR hub at hub); Ctrl+C stops it.");
var stop = new TaskCompletionSource();
Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.TrySetResult(); };
await stop.Task;
return 0;
