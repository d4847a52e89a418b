/*
 * Marks a class to supply Sentry settings; the first such attribute found on any loaded type is
 * used, and its delegates, settable only by subclasses, override Dsn and Environment.
 */
using Zaldenia.Core.Common;
using Sentry;

namespace Zaldenia.Core.Sentry.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class SentryConfigurationAttribute : Attribute 
{
    /// <summary>
    /// Fallback threshold: tracked events below this level are dropped when app settings give no
    /// level.
    /// </summary>
    public LogLevel LogLevel { get; set; } = LogLevel.Critical;
    public string Dsn { get; set; }
    public object Environment { get; set; }
    public bool EnableUnobservedTaskException { get; set; }

    public Action<string> LogOutput { get; protected set; }
    public Func<string> DsnFunc { get; protected set; }
    public Func<string> EnvironmentFunc { get; protected set; }
    public Action<SentryOptions> AdditionalInit { get; protected set; }
}
