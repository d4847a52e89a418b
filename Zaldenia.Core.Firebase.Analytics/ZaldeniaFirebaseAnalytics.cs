using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.Firebase.Analytics.Attributes;
using Zaldenia.Core.Firebase.Analytics.Services;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Zaldenia.Core.Firebase.Analytics;

/// <summary>
/// Firebase Analytics module of the Zaldenia.Core framework.
/// </summary>
public class ZaldeniaFirebaseAnalytics : IModule
{
    public static FirebaseAnalyticsService FirebaseAnalyticsService { get; set; }
    internal static FirebaseAnalyticsConfigurationAttribute Configuration { get; private set; } = null;
    internal static Assembly CoreAssembly { get; private set; }

    private static object ServiceLock { get; } = new object();

    /// <summary>
    /// Configures the <see cref="FirebaseAnalyticsService" /> and assigns it to the <see cref="FirebaseAnalyticsService" /> property.
    /// </summary>
    /// <remarks>If you want to reconfigure the <see cref="FirebaseAnalyticsService" /> you can call this method first and load the module
    /// afterwards. In this case the already configured <see cref="FirebaseAnalyticsService" /> will be used.</remarks>
    public static void Configure()
    {
        lock (ServiceLock)
        {
            // Keeps an instance created earlier, so Configure may run before or after TryLoad.
            FirebaseAnalyticsService ??= new FirebaseAnalyticsService();
            FirebaseAnalyticsService.Configure();
        }
    }

    public async Task<bool> TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver)
    {
        // Initialize subscribes to LogService.OnLog, so LogService must exist first.
        if (Modules.LogService == null)
        {
            throw new InvalidOperationException($"{nameof(Modules)}.{nameof(Modules.LogService)} needs to be set");
        }

        CoreAssembly = coreAssembly;

        // Must run before Initialize, which reads Configuration.SkipConfigure.
        GetConfiguration();

        lock (ServiceLock)
        {
            FirebaseAnalyticsService ??= new FirebaseAnalyticsService();
        }

        FirebaseAnalyticsService.Initialize();

        // Registers the same static instance, so the resolver and the property agree.
        dependencyResolver.RegisterSingleton(FirebaseAnalyticsService);

        return true;
    }

    public Task<bool> TryUnload()
    {
        return Task.FromResult(true);
    }

    private void GetConfiguration()
    {
        try
        {
            if (CoreAssembly == null)
            {
                return;
            }

            // Takes the first type carrying the attribute, searching loaded assemblies before the
            // core assembly. On error, Configuration keeps its previous value.
            Configuration = Modules.LoadedAssemblies.Concat(new[] { CoreAssembly })
                .SelectMany(i => i.DefinedTypes).Where(i => i.CustomAttributes.Any())
                .Select(i => i.GetCustomAttribute(typeof(FirebaseAnalyticsConfigurationAttribute)))
                .FirstOrDefault(i => i != null) as FirebaseAnalyticsConfigurationAttribute;
        }
        catch (Exception e)
        {
            Modules.AppCenter?.TrackError(e);
        }
    }
}
