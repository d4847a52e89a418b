/*
 * Banner kind, Splash or Row. Splash is 0 and so is the default.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum BannerType
{
    Splash,
    Row
}
