/*
 * Property attribute recording an IgnoreType; the parameterless constructor selects
 * IgnoreType.All, and the other constructor stores the given type.
 */
using Zaldenia.Core.GraphQl.Common;

namespace Zaldenia.Core.GraphQl.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class GraphQlIgnore : Attribute
    {
        public GraphQlIgnore()
        {
            Type = IgnoreType.All;
        }

        public GraphQlIgnore(IgnoreType type)
        {
            Type = type;
        }

        public IgnoreType Type { get; }
    }
}
