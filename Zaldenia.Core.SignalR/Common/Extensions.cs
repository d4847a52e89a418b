using System.Linq;
using Newtonsoft.Json;
using Zaldenia.Core.SignalR.Data;

namespace Zaldenia.Core.SignalR.Common
{
    public static class Extensions
    {
        /// <summary>
        /// Reads (message type name, JSON) pairs into messages of the types the app and its modules define.
        /// </summary>
        public static IEnumerable<ISignalRMessage> ToMessages(this Tuple<string, string>[] messages)
        {
            var types = Modules.LoadedAssemblies.Concat(new[] { Modules.CoreAssembly }).SelectMany(a => a.DefinedTypes)
                .Where(t => !t.IsAbstract && typeof(ISignalRMessage).IsAssignableFrom(t)).ToArray();
            // A name matches either the short or the full type name. First throws when none
            // matches, once the result is enumerated.
            return messages.Select(m => (ISignalRMessage)JsonConvert.DeserializeObject(m.Item2, types.First(t => t.Name == m.Item1 || t.FullName == m.Item1)));
        }
    }
}
