/*
 * Filter operators: typed equality for dates and GUIDs, then general equality and ordering
 * comparisons, then Contains, StartsWith and EndsWith.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum FilterOperator
{
    DateEquals,
    GuidEquals,
    Equals,
    DoesntEqual,
    GreaterThan,
    GreaterThanOrEqual,
    LessThan,
    LessThanOrEqual,

    Contains,
    StartsWith,
    EndsWith
}
