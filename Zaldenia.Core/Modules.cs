using System.Reflection;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Common.Contracts;
using Zaldenia.Core.Controllers;
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.DL.Contracts;
using MvvmCross;

namespace Zaldenia.Core
{
    /// <summary>
    /// The module registry: loads the modules an app lists, keeps their assemblies and serves the roles they play.
    /// </summary>
    public static class Modules
    {
        private static readonly List<IModule> LoadedModules = new();
        /// <summary>
        /// Guarded by the LoadedModules lock, like the module list.
        /// </summary>
        private static readonly List<Assembly> Assemblies = new();

        public static IDependencyResolver DependencyResolver { get; set; } = new Services.DependencyService();

        public static ILogService LogService { get; set; }

        public static IDebug Debug { get; set; } = new Common.Debug();

        /// <summary>Debug builds report unknown translations and send no log events.</summary>
        public static bool IsDebug
        {
            get => LogController.IsDebug;
            set => LogController.IsDebug = value;
        }

        public static Assembly CoreAssembly { get; internal set; }

        public static IEnumerable<Assembly> LoadedAssemblies
        {
            get
            {
                // A snapshot, so callers can enumerate it while modules load.
                lock (LoadedModules)
                    return Assemblies.ToArray();
            }
        }

        public static IAppCenterModule AppCenter => GetModule<IAppCenterModule>();

        public static IDatabase Database => GetModule<IDatabase>();

        public static ICache DataCache => GetModule<ICache>();

        public static bool HasDatabase => Database != null;

        /// <summary>
        /// The first module loaded of that type wins.
        /// </summary>
        public static T GetModule<T>() where T : class => GetModules<T>().FirstOrDefault();

        public static IEnumerable<T> GetModules<T>() where T : class
        {
            lock (LoadedModules)
                return LoadedModules.OfType<T>().ToArray();
        }

        /// <summary>
        /// Builds each module through the IoC and loads it; a module that needs the core assembly
        /// (all but those marked [Module(false)]) is skipped when there is none.
        /// </summary>
        /// <returns>true when every module loaded.</returns>
        public static async Task<bool> Load(Assembly coreAssembly, params Type[] types)
        {
            // Only the first non-null core assembly is kept.
            CoreAssembly ??= coreAssembly;
            var loaded = true;
            foreach (var type in types.Where(t => t != null))
            {
                // A type already loaded is skipped, so loading it again succeeds without a second
                // instance.
                lock (LoadedModules)
                    if (LoadedModules.Any(m => m.GetType() == type))
                        continue;

                // A missing attribute counts as requiring the core assembly.
                if (coreAssembly == null && type.GetCustomAttribute<ModuleAttribute>()?.CoreAssemblyRequired != false)
                {
                    loaded = false;
                    continue;
                }

                var module = (IModule)Mvx.IoCProvider.IoCConstruct(type);
                // No lock is held while awaiting, so a module may load others from TryLoad, as
                // FileBase does. A module that fails is dropped and the rest still load, but the
                // result is false.
                if (!await module.TryLoad(coreAssembly, DependencyResolver).ConfigureAwait(false))
                {
                    loaded = false;
                    continue;
                }

                lock (LoadedModules)
                {
                    LoadedModules.Add(module);
                    if (!Assemblies.Contains(type.Assembly))
                        Assemblies.Add(type.Assembly);
                }
            }
            return loaded;
        }
    }

    public static class ModulesUtils
    {
        /// <summary>Reads an embedded resource, named by its file name, from the named assembly.</summary>
        public static string GetEmbeddedResource(this string resource, string assemblyFullName)
        {
            // Looks among the loaded assemblies first, and loads the assembly by name otherwise.
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.FullName == assemblyFullName) ?? Assembly.Load(assemblyFullName);
            // Matches an exact name or one ending in "." plus the name, ignoring case, so
            // "nl.json" matches "App.Resources.nl.json".
            var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n == resource || n.EndsWith("." + resource, StringComparison.OrdinalIgnoreCase));
            // Returns null when no resource matches.
            if (name == null)
                return null;
            using var reader = new StreamReader(assembly.GetManifestResourceStream(name)!);
            return reader.ReadToEnd();
        }
    }
}
