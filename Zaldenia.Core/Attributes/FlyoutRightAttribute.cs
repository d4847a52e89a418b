using System;
namespace Zaldenia.Core.Attributes
{
    /// <summary>
    /// Indicates that certain view model is flying out from Right side
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FlyoutRightAttribute : Attribute
    {
        /// <summary>
        /// A viewmodel can be potential FlyoutRightViewModel
        /// </summary>
        public FlyoutRightAttribute()
        {
        }
    }
}
