/*
 * Property attribute holding a fragment name that is set by the constructor and can be changed
 * later through its setter.
 */
namespace Zaldenia.Core.GraphQl.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class GraphQLInlineFragmentAttribute : Attribute
    {
        public string? FragmentName { get; set; }

        public GraphQLInlineFragmentAttribute(string fragmentName)
        {
            FragmentName = fragmentName;
        }
    }
}
