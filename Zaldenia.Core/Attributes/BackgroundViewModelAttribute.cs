using System;

namespace Zaldenia.Core.Attributes
{
    /// <summary>
    /// Indicates that certain view should be in background after started, dont visualize anything.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BackgroundViewModelAttribute : Attribute
    {
        /// <summary>
        /// Marker attribute with no data; only its presence on a class matters.
        /// </summary>
        public BackgroundViewModelAttribute()
        {
        }
    }
}
