/*
 * Response codes numbered 1 to 5; no member has value 0, so default(ResponseCodeType) matches no
 * name.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum ResponseCodeType
    {
        BLOCKED = 1,
        ERROR_MESSAGE = 2,
        INFO_MESSAGE = 3,
        MANDATORY_UPDATE = 4,
        VOLUNTARY_UPDATE = 5
    }
}
