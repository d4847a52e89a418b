/*
 * Collects every type defined in the app's known assemblies for reflection-based lookups. The
 * types come from the registered loaded assemblies, then the core, entry and executing assemblies
 * when present. Any failure is reported to AppCenter and rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Contracts;

namespace Zaldenia.Core.Base.Services
{
    public abstract class BaseService
    {
        public TypeInfo[] GetAllTypes()
        {
            try
            {
                IEnumerable<TypeInfo> result = Modules.LoadedAssemblies.SelectMany(i => i.DefinedTypes);
                if (Modules.CoreAssembly != null)
                    result = result.Concat(Modules.CoreAssembly?.DefinedTypes);
                // GetEntryAssembly can return null in some hosts, such as unit-test runners, so it
                // is checked before use.
                if (Assembly.GetEntryAssembly() != null)
                    result = result.Concat(Assembly.GetEntryAssembly().DefinedTypes);
                if (Assembly.GetExecutingAssembly() != null)
                    result = result.Concat(Assembly.GetExecutingAssembly().DefinedTypes);
                // One assembly can be reached through more than one source, for example the
                // executing assembly also being the core assembly, so duplicates are removed.
                return result.Distinct().ToArray();
            }
            catch (Exception ex)
            {
                Modules.AppCenter?.TrackError(ex);
                throw;
            }
        }
    }
}
