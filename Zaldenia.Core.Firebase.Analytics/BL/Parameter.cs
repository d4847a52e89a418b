/*
 * Read-only name/value pair whose value is either a single object or nested sequences of
 * parameters; the AnalyticsParameter constructors turn the key into a name via ConvertToString and
 * delegate to the string ones.
 */
using Zaldenia.Core.Firebase.Analytics.Common;
using System.Collections.Generic;

namespace Zaldenia.Core.Firebase.Analytics.BL;

public class Parameter
{
    public string Name { get; }
    public object Value { get; }

    public Parameter(string name, object value)
    {
        Name = name;
        Value = value;
    }

    /// <summary>
    /// Each inner sequence is one group of parameters; the whole collection is stored as Value
    /// without copying.
    /// </summary>
    public Parameter(string name, IEnumerable<IEnumerable<Parameter>> items)
    {
        Name = name;
        Value = items;
    }

    public Parameter(AnalyticsParameter parameter, object value) : this(parameter.ConvertToString(), value)
    {
    }

    public Parameter(AnalyticsParameter parameter, IEnumerable<IEnumerable<Parameter>> items) :
        this(parameter.ConvertToString(), items)
    {
    }
}
