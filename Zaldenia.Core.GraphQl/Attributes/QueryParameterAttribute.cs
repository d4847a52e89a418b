using System.Reflection;

namespace Zaldenia.Core.GraphQl.Attributes
{
    /// <summary>
    /// Attribute for creating related query parameters based on an object
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class QueryParameterAttribute : Attribute
    {
        /// <summary>
        /// Parameter name used instead of the variable name
        /// </summary>
        public virtual string? Parameter { get; set; }
    }

    /// <summary>
    /// Attribute base for creating related query parameters based on an object
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public abstract class BaseQueryParameterAttribute : Attribute
    {
        /// <summary>
        /// Return parameter values based on the provided property value
        /// </summary>
        public virtual Func<PropertyInfo, string?> GetParameter { get; protected set; }
    }
}
