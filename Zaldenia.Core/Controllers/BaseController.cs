/*
 * Gives controllers shortcut properties for the Modules database, its availability flag and the
 * data cache, each read again on every access.
 */
using Zaldenia.Core.Controllers.Contracts;
using Zaldenia.Core.Module;
using Zaldenia.Core.DL.Contracts;

namespace Zaldenia.Core.Controllers
{
    public abstract class BaseController
    {
        public IDatabase Database { get => Modules.Database; }
        public bool HasDatabase { get => Modules.HasDatabase; }
        public ICache Cache  { get => Modules.DataCache; }
    }
}
