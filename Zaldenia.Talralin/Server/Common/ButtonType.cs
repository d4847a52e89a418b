/*
 * Button style names stored as a byte, 0 to 9 in declaration order. Default is 0, so an unset
 * field holds Default.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum ButtonType : byte
{
    Default,
    BlackOutline,
    Underlined,
    Facebook,
    Google,
    Apple,
    Delete,
    WhiteUnderlined,
    Strava,
    DefaultWhite
}
