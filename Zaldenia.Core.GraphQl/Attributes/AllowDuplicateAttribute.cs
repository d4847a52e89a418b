/*
 * Class attribute carrying an Allow flag, which is true unless false is passed to the constructor.
 */
namespace Zaldenia.Core.GraphQl.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AllowDuplicateAttribute : Attribute
    {
        public bool Allow { get; } = true;

        public AllowDuplicateAttribute(bool allow = true)
        {
            Allow = allow;
        }
    }
}
