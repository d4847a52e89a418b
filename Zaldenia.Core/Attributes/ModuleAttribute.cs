/*
 * Class-level attribute holding one flag, set through its primary constructor and false by
 * default.
 */
using System;

namespace Zaldenia.Core.Attributes;

[AttributeUsage(AttributeTargets.Class)]
public class ModuleAttribute(bool coreAssemblyRequired = false) : Attribute
{
    public bool CoreAssemblyRequired { get; } = coreAssemblyRequired;
}
