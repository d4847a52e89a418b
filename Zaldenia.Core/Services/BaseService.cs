/*
 * Gathers the reflection info of every type defined in the loaded assemblies, the core assembly,
 * the entry assembly and the executing assembly, with duplicates removed.
 */
using System.Reflection;
using static Zaldenia.Core.Modules;

namespace Zaldenia.Core.Services;

public abstract class BaseService
{
    public TypeInfo[] GetAllTypes()
    {
        try
        {
            IEnumerable<TypeInfo> definedTypes = LoadedAssemblies.SelectMany(i => i.DefinedTypes);

            if (CoreAssembly != null)
            {
                definedTypes = definedTypes.Concat(CoreAssembly?.DefinedTypes!);
            }
            if (Assembly.GetEntryAssembly() != null)
            {
                definedTypes = definedTypes.Concat(Assembly.GetEntryAssembly()!.DefinedTypes);
            }
            if (Assembly.GetExecutingAssembly() != null)
            {
                definedTypes = definedTypes.Concat(Assembly.GetExecutingAssembly().DefinedTypes);
            }

            // An assembly can come from more than one source, for example one that is both loaded
            // and executing, so Distinct keeps each type only once.
            return definedTypes.Distinct()
                .ToArray();
        }
        catch (Exception e)
        {
            // The error is reported when AppCenter is set and is then rethrown with its original
            // stack trace.
            AppCenter?.TrackError(e);

            throw;
        }
    }
}
