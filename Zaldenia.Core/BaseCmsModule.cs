using Zaldenia.Core.Attributes;
using Zaldenia.Core.BL;
using Zaldenia.Core.Common.Contracts;
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.DL;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Zaldenia.Core
{
    /// <summary>
    /// Zaldenia.Core.BaseCmsModules is an abstract class which provides all necessary methods for modules that contain the CMS code for the application
    /// There are internal method's which provide direct access to the current provider instance and then the static methods which wraps these direct methods so the end user
    /// only has to work with the static methods.
    /// 
    /// When the base module is loaded we attempt to load the Core module that handles database access.
    /// </summary>
    /// <typeparam name="TConfigAttribute"></typeparam>
    public abstract class BaseCmsModule<TConfigAttribute> : IModule, IDataProvider where TConfigAttribute : BaseCmsConfigurationAttribute
    {
        /// <summary>
        /// Performs the Cms sync for the current module
        /// </summary>
        public abstract Task DoSyncCms();

        /// <summary>
        /// Set by TryLoad and cleared by TryUnload. Statics are per closed generic type, so there
        /// is one instance per TConfigAttribute.
        /// </summary>
        public static BaseCmsModule<TConfigAttribute> Instance { get; private set; }

        
        /// <summary>
        /// Instances the core assembly this provider is attached to
        /// </summary>
        public System.Reflection.Assembly InternalCoreAssembly { get; protected set; }

        /// <summary>
        /// Instanced configuration attribute for this provider
        /// </summary>
        public TConfigAttribute InternalConfiguration { get; protected set; }


        /// <summary>
        /// Lets the original framework know where to look for specific types of settings.
        /// Unless there is a special reason you would not be interested in setting this
        /// </summary>
        public static System.Reflection.Assembly[] Assemblies { get { return Modules.LoadedAssemblies.GroupBy(i => i.FullName).Select(i => i.First()).Concat(new System.Reflection.Assembly[] { CoreAssembly }).ToArray(); } }


        /// <summary>
        /// Searches the core assembly, then the entry assembly, then every loaded assembly. Throws
        /// when none carries the attribute.
        /// </summary>
        protected virtual TConfigAttribute DoGetConfiguration()
        {
            if (CoreAssembly != null)
            {
                var attribute = DoGetConfiguration(CoreAssembly);
                if (attribute != null)
                {
                    return attribute;
                }
            }

            // GetEntryAssembly can return null, so it is checked before use.
            if (Assembly.GetEntryAssembly() != null)
            {
                var attribute = DoGetConfiguration(Assembly.GetEntryAssembly());
                if (attribute != null)
                {
                    return attribute;
                }
            }

            var item = Modules.LoadedAssemblies.Select(DoGetConfiguration).FirstOrDefault(i => i != null);

            if (item == null)
            {
                throw new InvalidOperationException("Could not find Cms configuration attribute");
            }
            return item;
        }

        protected virtual TConfigAttribute DoGetConfiguration(Assembly assembly)
        {
            // Returns the attribute of the first defined type that carries it; types with no
            // custom attributes are filtered out first.
            return assembly.DefinedTypes
                    .Where(i => i.CustomAttributes.Any())
                    .Select(i => i.GetCustomAttribute(typeof(TConfigAttribute)))
                    .FirstOrDefault(i => i != null) as TConfigAttribute;
        }

        protected virtual void InternalDebug(string input)
        {
            if (!Modules.IsDebug) return;
            // Configuration is read through Instance, so nothing reaches LogOutput before TryLoad
            // has set it.
            Configuration?.LogOutput?.Invoke(input);
            Modules.Debug?.WriteLine(DebugEntity.New($"[{this.GetType().Name}] {input}"));
        }


        /// <summary>
        /// A global logger method for the CmsModules
        /// </summary>
        /// <param name="input"></param>
        public static void Debug(string input)
        {
            Instance?.InternalDebug(input);
        }

        /// <summary>
        /// A global accessor for the Configuration property on the current module
        /// </summary>
        public static TConfigAttribute Configuration
        {
            get
            {
                return Instance?.InternalConfiguration;
            }
        }



        /// <summary>
        /// Returns the current core assembly
        /// </summary>
        public static System.Reflection.Assembly CoreAssembly { get { return Instance?.InternalCoreAssembly; } }

        /// <summary>
        /// Performs a Cms sync with the remote Db of unsynched data
        /// </summary>
        public static Task SyncCms()
        {
            // A fault is rethrown as its inner exception, so continuations see that error in place
            // of the AggregateException. With no Instance the returned task completes normally.
            return (Instance?.DoSyncCms() ?? Task.CompletedTask).ContinueWith(task => task.IsFaulted ? throw task.Exception.InnerException : true);
        }


        /// <summary>
        /// Capable of being overriden and used as a filter for whether the current module is loaded and/or functional
        /// When overriden use only this method to determine loading the current module
        /// </summary>
        /// <param name="coreAssembly"></param>
        /// <returns></returns>
        public async virtual Task<bool> TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver)
        {
            // Instance and the core assembly are set before DoGetConfiguration, because it reads
            // CoreAssembly through Instance.
            Instance = this;
            InternalCoreAssembly = coreAssembly;
            InternalConfiguration = DoGetConfiguration();

            //Lets check if core database module has been loaded
            if (Modules.Database == null && Configuration?.DatabaseType != null)
            {
                // The database module is loaded only when none is loaded yet and the configuration
                // names one. If that load fails, this module fails too.
                if (!await Modules.Load(coreAssembly, Configuration?.DatabaseType))
                {
                    return false;
                }
            }

            // Tables for this module's own assembly are created whenever a database is present.
            Modules.Database?.CreateTables(GetType().Assembly);

            return true;
        }

        public virtual Task<bool> TryUnload()
        {
            InternalCoreAssembly = null;
            InternalConfiguration = null;
            Instance = null;
            return Task.FromResult(true);
        }

        #region IProvider Members
        Assembly[] IDataProvider.Assemblies => Assemblies;

        BaseCmsConfigurationAttribute IDataProvider.InternalConfiguration
        {
            get { return InternalConfiguration; }
        }
        #endregion
    }
}
