/*
 * Data-free marker attribute that can be placed only on properties.
 */
namespace Zaldenia.Core.GraphQl.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class GraphQlDictionaryAttribute : Attribute { }
}
