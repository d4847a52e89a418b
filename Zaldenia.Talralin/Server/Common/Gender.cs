/*
 * Gender with display keys. Unknown is value 2, so an unset field holds Male (0).
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum Gender
{
    [Display("Gender_Male")]
    Male,

    [Display("Gender_Female")]
    Female,

    [Display("Gender_Unknown")]
    Unknown
}
