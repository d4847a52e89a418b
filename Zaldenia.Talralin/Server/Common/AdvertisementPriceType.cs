/*
 * Advert price kinds, each with a display key. Values are implicit, 0 to 5 in declaration order,
 * so Bid is 0 while its key ends in _1. Reordering members changes their numbers.
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum AdvertisementPriceType
{
    [Display("PriceType_1")] Bid,
    [Display("PriceType_5")] Free,
    [Display("PriceType_2")] ToAgree,
    [Display("PriceType_4")] Application,
    [Display("PriceType_3")] Trade,
    [Display("PriceType_0")] AskingPrice
}
