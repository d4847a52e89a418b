/*
 * Class marker; GraphQLInput.ShadowFetch is true when the result type carries it.
 */
namespace Zaldenia.Core.GraphQl.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ShadowFetchAttribute : Attribute { }
}
