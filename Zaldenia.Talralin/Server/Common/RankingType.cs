/*
 * Ranking measures stored as a short, None 0 then Distance, Score and NumberOfRides.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum RankingType : short
    {
        None = 0,
        Distance = 1,
        Score = 2,
        NumberOfRides = 3
    }
}
