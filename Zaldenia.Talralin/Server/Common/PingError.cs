/*
 * Ping outcome codes from None 0 to Unknown 3, serialized through TolerantEnumConverter.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum PingError
    {
        None = 0,
        Unsubscribed = 1,
        Exception = 2,
        Unknown = 3
    }
}
