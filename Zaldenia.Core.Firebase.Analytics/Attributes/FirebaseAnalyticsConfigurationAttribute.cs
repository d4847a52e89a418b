/*
 * Class-level attribute holding a SkipConfigure flag that subclasses can compute through a
 * delegate.
 */
using System;

namespace Zaldenia.Core.Firebase.Analytics.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class FirebaseAnalyticsConfigurationAttribute : Attribute
{
    private bool _skipConfigure;
    public bool SkipConfigure
    {
        // A non-null SkipConfigureFunc takes precedence, so a value set through SkipConfigure is
        // then not what reading returns.
        get => SkipConfigureFunc?.Invoke() ?? _skipConfigure;
        set => _skipConfigure = value;
    }
    protected Func<bool> SkipConfigureFunc { get; set; } = null;
}
