/*
 * Poi kinds from Unknown 0 to Club 3, serialized through TolerantEnumConverter.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum PoiType
    {
        Unknown = 0,
        Html = 1,
        Ride = 2,
        Club = 3
    }
}
