/*
 * Ways a user logs in, with explicit values 0 to 6, serialized through TolerantEnumConverter.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum LoginType
    {
        Email = 0,
        Google = 1,
        Facebook = 2,
        Apple = 3,
        JwtToken = 4,
        Strava = 5,
        RWGPS = 6
    }
}
