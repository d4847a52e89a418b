/*
 * GeoJSON output options with values 0 to 5. The enum has no [Flags] attribute, so each option is
 * a separate value, not a bit to combine.
 */
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum GeoJsonOptions
{
    Track,
    Markers10Miles,
    Markers10Km,
    StartAndFinish,
    Arrows,
    ElevationGraph
}
