/*
 * Data-free marker attribute that can be placed only on methods.
 */
namespace Zaldenia.Core.GraphQl.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class IgnoreAttribute: Attribute
    {
    }
}
