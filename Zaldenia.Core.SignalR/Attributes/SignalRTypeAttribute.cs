/*
 * Class attribute naming a Type, which SignalRObservableCollection uses to filter source items.
 */
using System;

namespace Zaldenia.Core.SignalR.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SignalRTypeAttribute : Attribute
    {
        public Type Type { get; }

        public SignalRTypeAttribute(Type type)
        {
            Type = type;
        }
    }
}
