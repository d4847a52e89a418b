using System;
namespace Zaldenia.Core.Attributes
{
    /// <summary>
    /// Indicates that certain view model is flying out from Left side
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FlyoutLeftAttribute : Attribute
    {
        /// <summary>
        /// A viewmodel can be potential FlyoutLeftViewModel
        /// </summary>
        public FlyoutLeftAttribute()
        {
        }
    }
}
