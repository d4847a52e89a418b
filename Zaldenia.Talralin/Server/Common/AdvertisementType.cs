/*
 * Demand or supply advert kind. Demand is 0 but uses the ParcelType_1 display key.
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum AdvertisementType
{
    [Display("ParcelType_1")] Demand,
    [Display("ParcelType_0")] Supply
}
