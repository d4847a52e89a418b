/*
 * Notice priority held in a byte, ascending from Low 1 to High 3, with Unknown 0.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum NoticePriority : byte
    {
        Unknown = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }
}
