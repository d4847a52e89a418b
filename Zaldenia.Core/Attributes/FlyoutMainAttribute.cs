using System;
namespace Zaldenia.Core.Attributes
{
    /// <summary>
    /// Indicates that certain view model is going to be treat as viewmodel that will we main staying after flyouting
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FlyoutMainAttribute : Attribute
    {
        /// <summary>
        /// A viewmodel can be potential FlyoutMainViewModel
        /// </summary>
        public FlyoutMainAttribute()
        {
        }
    }
}
