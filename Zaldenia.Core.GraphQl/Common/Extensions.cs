/*
 * IsTupleType is true for any type implementing ITuple; checkBaseTypes does not affect the result.
 */
using System.Runtime.CompilerServices;

namespace Zaldenia.Core.GraphQl.Common
{
    internal static class Extensions
    {
        public static bool IsTupleType(this Type type, bool checkBaseTypes = false)
            => typeof(ITuple).IsAssignableFrom(type);
    }
}
