/*
 * Asynchronous load and unload contract for modules, each reporting success as a boolean.
 */
using System.Reflection;
using System.Threading.Tasks;
using Zaldenia.Core.Controllers.Contracts;

namespace Zaldenia.Core;

public interface IModule
{
    Task<bool> TryLoad(Assembly coreAssembly, IDependencyResolver dependencyResolver);
    Task<bool> TryUnload();
}
