/*
 * Data-free marker attribute that can be placed only on properties.
 */
using System;

namespace Zaldenia.Core.GraphQl.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IdAttribute : Attribute { }
}
