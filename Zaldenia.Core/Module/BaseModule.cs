/*
 * Base for modules, declaring abstract TryLoad and TryUnload and providing a helper that reads a
 * configuration attribute from an assembly.
 */
using Zaldenia.Core.Controllers.Contracts;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;


namespace Zaldenia.Core.Module
{
    public abstract class BaseModule : IModule
    {
        protected TConfigurationType GetConfiguration<TConfigurationType>(Assembly assembly, bool optional = false) where TConfigurationType : Attribute
        {
            // Looks only at types that have at least one attribute and takes the first
            // TConfigurationType attribute found, in DefinedTypes order.
            var configuration = assembly.DefinedTypes.Where(i => i.CustomAttributes.Any())
                                                     .Select(i => i.GetCustomAttribute(typeof(TConfigurationType)))
                                                     .FirstOrDefault(i => i != null)
                                                     as TConfigurationType;

            if (configuration == null)
            {
                // A required configuration must exist; otherwise an InvalidOperationException is
                // thrown.
                if(optional == false)
                {
                    throw new InvalidOperationException($"Can not find {typeof(TConfigurationType).Name} in the core assembly");
                }

                // If the configuration is optional and absent, a fresh instance is built from a
                // parameterless constructor, so the caller gets an attribute with its default
                // values; if no such constructor exists, null is returned.
                var constructor = typeof(TConfigurationType).GetTypeInfo().DeclaredConstructors.FirstOrDefault(i => i.GetParameters().Any() == false);

                if (constructor != null)
                {
                    configuration = constructor.Invoke(null) as TConfigurationType;
                }
                else
                {
                    configuration = null;
                }
            }

            return configuration;
        }

        public abstract Task<bool> TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver);
        public abstract Task<bool> TryUnload();
    }
}
