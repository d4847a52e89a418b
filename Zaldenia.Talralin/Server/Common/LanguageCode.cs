/*
 * Languages as fixed numbers, serialized with Json.NET through TolerantEnumConverter.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum LanguageCode 
    {
        Dutch = 0,
        English = 1,
        Frysian = 2
    }
}
