/*
 * Temperature unit choice, Celcius 0 or Fahrenheit 1, for Json.NET.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum TemperatureType
    {
        Celcius = 0,
        Fahrenheit = 1
    }
}
