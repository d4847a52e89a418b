/*
 * Loads the GraphQL module and exposes its state through static members. TryLoad stores the
 * instance and core assembly, finds the configuration attribute in that assembly, initializes
 * query storage and caches the query cache service. Other code reads this configuration, logs
 * through it and raises the data-changed event. TryUnload clears only the instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Zaldenia.Core.Attributes;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.GraphQl.Attributes;

using System.Reflection;
using Zaldenia.Core.GraphQl.SAL;
using Zaldenia.Core.GraphQl.BL.Helpers;

namespace Zaldenia.Core.GraphQl
{
#pragma warning disable 1591
    [Module(false)]
    public class GraphQl : IModule
    {
        public static event EventHandler<DataChangedEventArgs> OnDataChanged;
        /// <summary>
        /// The sender is the loaded instance, or null after TryUnload.
        /// </summary>
        internal static void InvokeDataChanged(DataChangedEventArgs args) => OnDataChanged?.Invoke(Instance, args);

        internal static GraphQlConfigurationAttribute Configuration { get; private set; }

        private static GraphQl Instance { get; set; }

        internal static Assembly CoreAssembly { get; private set; }

        internal static ApiBase.Services.IQueryCacheService QueryCacheService { get; private set; }

        private GraphQlConfigurationAttribute GetConfiguration()
        {
            if (CoreAssembly == null)
                return null;

            // The first type in DefinedTypes that carries the attribute wins; if none does, the
            // result is null.
            return CoreAssembly.DefinedTypes
                   .Where(i => i.CustomAttributes.Any())
                   .Select(i => i.GetCustomAttribute(typeof(GraphQlConfigurationAttribute)))
                   .Where(i => i != null)
                   .FirstOrDefault() as GraphQlConfigurationAttribute;
        }

        /// <summary>
        /// Logging does nothing when there is no configuration or no LogOutput delegate.
        /// </summary>
        internal static void Log(string input)
            => Configuration?.LogOutput?.Invoke(input);

        async Task<bool> IModule.TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver)
        {
            Instance = this;
            CoreAssembly = coreAssembly;
            // CoreAssembly must be set first, or GetConfiguration returns null.
            Configuration = GetConfiguration();
            
            // A missing configuration or storage service falls back to a completed task, so
            // loading still returns true.
            await (Configuration?.GetQueryStorageService()?.Initialize()??Task.CompletedTask) ;
            QueryCacheService = Configuration?.GetQueryCacheService();

            return true;
        }

        Task<bool> IModule.TryUnload()
        {
            // Configuration, CoreAssembly and QueryCacheService keep their loaded values.
            Instance = null;
            return Task.FromResult(true);
        }
    }
}

namespace Zaldenia.Core.GraphQl
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }
}
