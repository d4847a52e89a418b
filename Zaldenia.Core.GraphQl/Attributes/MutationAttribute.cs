/*
 * Method attribute with an optional Parameters string; the parameterless constructor leaves
 * Parameters null.
 */
namespace Zaldenia.Core.GraphQl.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MutationAttribute : Attribute
    {
        public string Parameters { get; }
        public MutationAttribute() { }
        public MutationAttribute(string parameters)
        {
            Parameters = parameters;
        }
    }
}
