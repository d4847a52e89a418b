using System.Collections;
using System.Reflection;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Common;
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.DL.Contracts;
using Zaldenia.Core.Sentry.Attributes;
using Sentry;

namespace Zaldenia.Core.Sentry
{
    public class ZaldeniaSentry : IModule, ILoggingModule, IAppCenterModule
    {
        internal static SentryConfigurationAttribute Configuration { get; private set; }
        internal static Assembly CoreAssembly { get; private set; }
        internal static IAppSettings AppSettings { get; private set; }

        public Task<bool> TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver)
        {
            try
            {
                CoreAssembly = coreAssembly;
                GetConfiguration();

                var dsn = GetDsn();
                if (string.IsNullOrWhiteSpace(dsn))
                    throw new InvalidOperationException("Dsn is not set");
                var environment = GetEnvironment();
                FetchAppSettings();
                if (AppSettings?.LoggingEnabled == false)
                    return Task.FromResult(true);

                SentrySdk.Init(options =>
                {
                    options.Dsn = dsn;
                    options.Environment = environment;
                    options.AutoSessionTracking = true;
                    options.CaptureFailedRequests = false;
                    if(!(Configuration?.EnableUnobservedTaskException ?? false))
                        options.DisableUnobservedTaskExceptionCapture();

#if ANDROID
                    options.Native.EnableRootCheck = false;
                    options.Native.EnableNdk = false;
                    options.Native.EnableNetworkEventBreadcrumbs = false;
#endif
                    options.SetBeforeSend(@event =>
                    {
                        if (@event.Exception == null)
                        {
                            // group errors below instead of GenericExceptions:
                            if (!string.IsNullOrWhiteSpace(@event.Message?.Message))
                                @event.Fingerprint = new[] { @event.Message.Message };
                        }
                        return @event;
                    });

                    Configuration?.AdditionalInit?.Invoke(options);
                });
            }
            catch (Exception e)
            {
                Configuration?.LogOutput?.Invoke(e.ToString());
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }
        public Task<bool> TryUnload()
        {
            return Task.FromResult(true);
        }

        private string GetDsn()
        {
            if (Configuration == null)
                return null;
            return Configuration.DsnFunc?.Invoke() ?? Configuration.Dsn;
        }

        private string GetEnvironment()
        {
            if (Modules.IsDebug)
                return "debug";
            return Configuration?.EnvironmentFunc?.Invoke() ?? Configuration?.Environment?.ToString() ?? "production";
        }

        private void GetConfiguration()
        {
            if (CoreAssembly == null)
                return;
            Configuration = Modules.LoadedAssemblies.Concat(new[] { CoreAssembly }).SelectMany(i => i.DefinedTypes).Where(i => i.CustomAttributes.Any()).Select(i => i.GetCustomAttribute(typeof(SentryConfigurationAttribute))).FirstOrDefault(i => i != null) as SentryConfigurationAttribute;
        }

        public IAppSettings FetchAppSettings()
        {
            try
            {
                var appSettingsDataType = Modules.GetModule<IDatabaseModule>()?.AppSettingsType;
                if (appSettingsDataType != null)
                    AppSettings = (typeof(ICache).GetMethod("GetItems").MakeGenericMethod(appSettingsDataType)
                            .Invoke(Modules.DataCache, new object[] { }) as IEnumerable).Cast<IAppSettings>()
                        .FirstOrDefault();
            }
            catch (Exception e)
            {
                Configuration?.LogOutput?.Invoke(e.ToString());
            }
            return AppSettings;
        }


        public void ConfigureScope(Action<Scope> configureScope)
        {
            SentrySdk.ConfigureScope(configureScope);
        }
        public void TrackError(Exception exception, IDictionary<string, string>? properties = null, params object[] attachments)
        {
            Track(exception, LogLevel.Default, properties, attachments);
        }
        public void TrackEvent(string eventName, IDictionary<string, string>? properties = null, params object[] attachments)
        {
            Track(eventName, LogLevel.Default, properties, attachments);
        }
        public void TrackError(Exception exception, LogLevel logLevel, IDictionary<string, string>? properties = null, params object[] attachments)
        {
            var isDebug = Modules.IsDebug;
            foreach (var module in Modules.GetModules<IAppCenterModule>().Where(q => q != this).ToArray())
            {
                module.TrackError(exception, logLevel, properties, attachments);
            }
            Track(exception, logLevel, properties, attachments);
        }
        public void TrackEvent(string eventName, LogLevel logLevel, IDictionary<string, string>? properties = null, params object[] attachments)
        {
            var isDebug = Modules.IsDebug;
            foreach (var module in Modules.GetModules<IAppCenterModule>().Where(q => q != this).ToArray())
            {
                module.TrackEvent(eventName, logLevel, properties, attachments);
            }
            Track(eventName, logLevel, properties, attachments);
        }

        public static void Track(Exception exception, LogLevel logLevel, IDictionary<string, string>? properties = null, params object[] attachments)
        {
            if (AppSettings?.LoggingEnabled == false)
                return;
            var level = AppSettings?.LogLevel ?? Configuration?.LogLevel ?? LogLevel.Critical;
            if (logLevel < level)
                return;

            SentrySdk.CaptureException(exception, scope =>
            {
                if (properties != null)
                    foreach (var (key, value) in properties)
                    {
                        scope.SetTag(key, value);
                    }
            });
        }
        public static void Track(string eventName, LogLevel logLevel, IDictionary<string, string>? properties = null, params object[] attachments)
        {
            if (AppSettings?.LoggingEnabled == false)
                return;
            var level = AppSettings?.LogLevel ?? Configuration?.LogLevel ?? LogLevel.Critical;
            if (logLevel < level)
                return;

            SentrySdk.CaptureMessage(eventName, scope =>
            { 
                if (properties != null)
                    foreach (var (key, value) in properties)
                    {
                        scope.SetTag(key, value);
                    }
            }, SentryLevel.Info);
        }
    }
}
