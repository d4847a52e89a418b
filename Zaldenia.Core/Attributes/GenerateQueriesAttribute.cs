/*
 * Marks a class or interface with an optional host, base type and parameter types. Each defaults
 * to null and is stored read-only, with no further logic.
 */
using System;

namespace Zaldenia.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class GenerateQueriesAttribute : Attribute
    {
        public Type BaseType { get; }

        public Type[] Parameters { get; }

        public string Host { get; }

        public GenerateQueriesAttribute(string host = default, Type baseType = default, Type[] parameters = default)
        {
            Host = host;
            BaseType = baseType;
            Parameters = parameters;
        }
    }
}
