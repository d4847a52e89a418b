/*
 * Unit system choice, Metric 0 or Imperial 1, for Json.NET serialization.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum MetricType
    {
        Metric = 0,
        Imperial = 1
    }
}
