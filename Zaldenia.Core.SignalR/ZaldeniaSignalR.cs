/*
 * Loads and unloads the SignalR module for the app. TryLoad reads the configuration attribute from
 * the core assembly, picks or creates the service, registers itself with the resolver, and can
 * hook foreground and background events and connect at startup. The service and configuration are
 * static, so one loaded instance is shared across the process; TryUnload detaches the events,
 * disconnects and clears that state. Each successful connect is followed by a ping, which starts
 * the service's ping loop.
 */
using System.Linq;
using System.Reflection;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.SignalR.Attributes;
using Zaldenia.Core.SignalR.Data;
using Zaldenia.Core.SignalR.Services;
using Zaldenia.Core.Services;

namespace Zaldenia.Core.SignalR
{
    public class ZaldeniaSignalR : IModule
    {
        internal static SignalRConfigurationAttribute Configuration { get; private set; }

        private IAppControllerService AppControllerService => DependencyResolver.Resolve<IAppControllerService>();

        private IDependencyResolver DependencyResolver { get; set; }

        public static BaseSignalRService Service { get; private set; }

        public async Task<bool> TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver)
        {
            // get configuration (if any)
            Configuration = GetConfiguration(coreAssembly);
            DependencyResolver = dependencyResolver;

            // Configuration is assigned before this check, so a failed load leaves it null rather
            // than holding an earlier value.
            if (Configuration == null)
            {
                throw new InvalidOperationException("SignalR configuration not found");
            }

            // The service must be chosen before the steps below, since Connect and the lifecycle
            // handlers act through Service.
            GetSignalRService(coreAssembly);

            dependencyResolver.RegisterSingleton<ZaldeniaSignalR>(this);

            // subscribe to app life cycle events
            if (Configuration.AttachLifeCycleEvents)
            {
                AppControllerService.OnEnteredForeground += AppControllerService_OnEnteredForeground;
                AppControllerService.OnEnteredBackground += AppControllerService_OnEnteredBackground;
            }

            // connect if enabled
            if (Configuration.ConnectAtStartup)
            {
                await Connect();
            }

            return true;
        }

        public async Task<bool> TryUnload()
        {
            // Events are detached before Configuration is cleared, because this check reads it.
            if (Configuration.AttachLifeCycleEvents)
            {
                AppControllerService.OnEnteredForeground -= AppControllerService_OnEnteredForeground;
                AppControllerService.OnEnteredBackground -= AppControllerService_OnEnteredBackground;
            }

            Configuration = null;
            await Disconnect();

            Service = null;
            DependencyResolver = null;

            return true;
        }

        public async Task Connect()
        {
            // A missing service makes this comparison false, so nothing happens; an already active
            // connection is left alone.
            if (Service?.ConnectionActive == false)
            {
                await (Service?.Connect().ContinueWith((task) =>
                {
                    // The ping fires only when Connect finished without fault and returned true;
                    // it is not awaited, so its errors stay with the ping task.
                    if (!task.IsFaulted && task.Result)
                        Service.Ping();
                }) ?? Task.CompletedTask);
            }
        }

        public Task Disconnect()
        {
            return Service?.Disconnect() ?? Task.CompletedTask;
        }

        private void GetSignalRService(Assembly coreAssembly)
        {
            var signalrService = Configuration?.SignalRServiceType;

            if (signalrService == null)
            {
                // When no type is configured, the first concrete subclass of BaseSignalRService in
                // the assembly's type order is used.
                signalrService = coreAssembly.DefinedTypes.FirstOrDefault(i => !i.IsAbstract && i.IsSubclassOf(typeof(BaseSignalRService)));
            }

            if (signalrService == null)
            {
                throw new InvalidOperationException("SignalR service not found");
            }

            // An instance from the resolver takes precedence; only when none is obtained is one
            // created through its parameterless constructor and registered as a singleton.
            var serviceByInterface = DependencyResolver?.CanResolve(signalrService) == true ? DependencyResolver.Resolve(signalrService) : null;
            if (serviceByInterface is BaseSignalRService i)
            {
                Service = i;
            }

            if (Service == null)
            {
                Service = Activator.CreateInstance(signalrService) as BaseSignalRService;
                DependencyResolver?.RegisterSingleton<BaseSignalRService>(Service);
            }
        }

        private async void AppControllerService_OnEnteredBackground(object sender, EventArgs e)
        {
            await (Service?.Disconnect() ?? Task.CompletedTask);
        }

        private async void AppControllerService_OnEnteredForeground(object sender, EventArgs e)
        {
            // Unlike Connect, this handler does not check ConnectionActive first.
            await (Service?.Connect().ContinueWith((task) =>
            {
                if (!task.IsFaulted && task.Result)
                    Service.Ping();
            }) ?? Task.CompletedTask);
        }

        private SignalRConfigurationAttribute GetConfiguration(Assembly coreAssembly)
        {
            if (coreAssembly == null)
            {
                return null;
            }

            return coreAssembly
            .DefinedTypes
            .Where(i => i.CustomAttributes.Any())
            .Select(i => i.GetCustomAttribute(typeof(SignalRConfigurationAttribute)))
            .FirstOrDefault(i => i != null) as SignalRConfigurationAttribute;
        }
    }
}
