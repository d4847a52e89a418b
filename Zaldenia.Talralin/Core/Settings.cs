using Newtonsoft.Json.Linq;
using Zaldenia.Core;

namespace Zaldenia.Talralin.Core;

/// <summary>
/// The app's settings, from its embedded Settings.Json. The environment variable TALRALIN_SERVER, when set, points the app at another server.
/// </summary>
public static class Settings
{
    /// <summary>
    /// Parsed once, on first use of the class. A missing resource or malformed JSON makes that
    /// first use throw TypeInitializationException.
    /// </summary>
    private static readonly JObject File = JObject.Parse(ModulesUtils.GetEmbeddedResource("Settings.Json", typeof(Settings).Assembly.FullName));

    /// <summary>The Talralin server: its GraphQL API at "graphql" and its SignalR hub at "hub"; ends with "/".</summary>
    public static string ServerUrl { get; set; } = Environment.GetEnvironmentVariable("TALRALIN_SERVER") ?? (string)File["ServerUrl"];

    /// <summary>The app secret that AppCenter tracks the app's errors and events under.</summary>
    public static string AppCenterKey => (string)File["AppCenterKey"];
}
