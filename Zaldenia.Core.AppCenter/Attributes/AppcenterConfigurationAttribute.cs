namespace Zaldenia.Core.AppCenter.Attributes;

/// <summary>
/// Only one such class is used: the first type carrying it, searched in loaded assemblies before
/// the core assembly.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class AppcenterConfigurationAttribute : Attribute
{
    /// <summary>
    /// Used only outside debug builds when KeyFunc is null; a blank value falls back to a Constants
    /// field.
    /// </summary>
    public string? AppcenterKey { get; set; }

    /// <summary>
    /// Uses this key instead of the main key for debug purposes.
    /// </summary>
    public string? DebugAppcenterKey { get; set; }

    /// <summary>
    /// Output appcenter modules loading to some delegate for output. Passes the output string in.
    /// </summary>
    public Action<string>? LogOutput { get; protected set; }

    /// <summary>
    /// Allow dynamically obtaining the appcenter key based on some other ways. For example, we can get it from an API call to get
    /// an AppCenter key.
    /// </summary>
    public Func<string>? KeyFunc { get; protected set; }
}
