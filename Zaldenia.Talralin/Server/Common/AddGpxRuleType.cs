/*
 * Three GPX add rules, stored as short values 0 to 2 and serialized through TolerantEnumConverter.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum AddGpxRuleType : short
{
    Automatic = 0,

    Optional = 1,
    
    Disabled = 2
}
