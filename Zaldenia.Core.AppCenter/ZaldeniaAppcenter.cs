/*
 * Starts App Center crash reporting and analytics when the module loads, and forwards error and
 * event tracking to it. TryLoad stores the core assembly in static state, finds the configuration
 * attribute, resolves a key and then starts App Center with Crashes and Analytics.
 * GetConfiguration must run before GetAppCenterKey, because the key lookup reads the static
 * Configuration it sets.
 */
using Zaldenia.Core.AppCenter.Attributes;
using Zaldenia.Core.Controllers.Contracts;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Devices;
using System.Reflection;
using Zaldenia.Core.DL.Contracts;
using Zaldenia.Core.Common;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Zaldenia.Core.AppCenter;

public class ZaldeniaAppCenter : IModule, IAppCenterModule
{
    private IDeviceInfo DeviceInfo { get; }
    /// <summary>
    /// Static, so it is shared by every instance. It stays null when no type carries the attribute.
    /// </summary>
    internal static AppcenterConfigurationAttribute Configuration { get; private set; } = null!;
    internal static Assembly CoreAssembly { get; private set; } = null!;


    public ZaldeniaAppCenter(IDeviceInfo deviceInfo)
    {
        DeviceInfo = deviceInfo;
    }

    public Task<bool> TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver)
    {
        try
        {
            CoreAssembly = coreAssembly;

            GetConfiguration();

            var key = GetAppCenterKey();

            if (DeviceInfo.Platform == DevicePlatform.Unknown)
            {
                return Task.FromResult(true);
            }

            // In debug builds with no debug key, the load still succeeds but App Center is never
            // started.
            if (string.IsNullOrWhiteSpace(key) && Modules.IsDebug)
            {
                return Task.FromResult(true);
            }

            Microsoft.AppCenter.AppCenter.Start(key, typeof(Crashes), typeof(Analytics));
        }
        catch (Exception e)
        {
            Configuration?.LogOutput?.Invoke(e.ToString());

            // A failure, including a thrown key lookup, is reported as a failed load only in
            // release builds on a known platform. Otherwise the module still counts as loaded.
            if (!Modules.IsDebug && DeviceInfo.Platform != DevicePlatform.Unknown)
            {
                return Task.FromResult(false);
            }
        }

        return Task.FromResult(true);
    }

    public Task<bool> TryUnload()
    {
        return Task.FromResult(true);
    }

    private void GetConfiguration()
    {
        if (CoreAssembly == null)
        {
            return;
        }

        // Loaded assemblies are searched before the core assembly, so the first attributed type
        // found there wins over one in the core assembly.
        Configuration = Modules.LoadedAssemblies.Concat(new[] { CoreAssembly })
            .SelectMany(i => i.DefinedTypes).Where(i => i.CustomAttributes.Any())
            .Select(i => (AppcenterConfigurationAttribute)i.GetCustomAttribute(typeof(AppcenterConfigurationAttribute)))
            .FirstOrDefault(i => i != null);
    }

    /// <summary>
    /// Key order is the debug key in debug builds (returned even if null), then KeyFunc, then a
    /// non-blank AppcenterKey. After that it uses the first string field of a core-assembly type
    /// named "Constants" whose lowercased name contains "appcenter". If none is found, it throws.
    /// </summary>
    private string GetAppCenterKey()
    {
        if (Modules.IsDebug)
        {
            Configuration?.LogOutput?.Invoke($"Detecting debug, using debug key {Configuration?.DebugAppcenterKey}");
            return Configuration?.DebugAppcenterKey!;
        }

        if (Configuration?.KeyFunc != null)
        {
            return Configuration.KeyFunc.Invoke();
        }

        if (!string.IsNullOrWhiteSpace(Configuration?.AppcenterKey))
        {
            return Configuration.AppcenterKey;
        }


        if (CoreAssembly != null)
        {
            var appCenterConfiguration = CoreAssembly.DefinedTypes.FirstOrDefault(i => i.Name == "Constants");

            if (appCenterConfiguration != null)
            {
                var configProperty = appCenterConfiguration.DeclaredFields.FirstOrDefault(i =>
                    i.FieldType == typeof(string) && i.Name.ToLower().Contains("appcenter"));

                if (configProperty != null)
                {
                    // Passing null reads the field as a static field.
                    return configProperty.GetValue(null).ToString()!;
                }
            }
        }

        throw new InvalidOperationException("Appcenter key could not be found...");
    }

    public void TrackError(Exception exception, IDictionary<string, string>? properties = null, params object[]? attachments)
    {
        Track(exception, properties, attachments);
    }
    /// <summary>
    /// The attachments are dropped because events carry only a name and properties.
    /// </summary>
    public void TrackEvent(string eventName, IDictionary<string, string>? properties = null, params object[]? attachments)
    {
        Track(eventName, properties);
    }
    /// <summary>
    /// logLevel is ignored, so this behaves the same as the overload without it.
    /// </summary>
    public void TrackError(Exception exception, LogLevel logLevel, IDictionary<string, string>? properties = null, params object[]? attachments)
    {
        Track(exception, properties, attachments);
    }
    public void TrackEvent(string eventName, LogLevel logLevel, IDictionary<string, string>? properties = null, params object[]? attachments)
    {
        Track(eventName, properties);
    }


    public static void Track(Exception exception, IDictionary<string, string>? properties = null, params object? [] attachments)
    {
        // Each attachment is cast to ErrorAttachmentLog, so an attachment of any other type throws
        // an InvalidCastException.
        Crashes.TrackError(exception, properties, attachments?.Cast<ErrorAttachmentLog>().ToArray());
    }

    public static void Track(string eventName, IDictionary<string, string>? properties = null)
    {
        Analytics.TrackEvent(eventName, properties);
    }
}
