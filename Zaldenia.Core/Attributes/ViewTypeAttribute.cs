using System;

namespace Zaldenia.Core.Attributes
{
    /// <summary>
    /// Indicates that certain view should be rendered as some other view type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewTypeAttribute : Attribute
    {
        object _ViewType;
        public object ViewType { get { return _ViewType; } }

        /// <summary>
        /// The value is stored as given, with no check; null is accepted.
        /// </summary>
        public ViewTypeAttribute(object ViewType)
        {
            _ViewType = ViewType;
        }
    }
}
