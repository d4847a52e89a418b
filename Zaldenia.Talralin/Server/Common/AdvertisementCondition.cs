/*
 * Advert item condition, each value with a display key. The implicit values (Used 0, New 1,
 * AlmostNew 2) do not follow the key suffixes.
 */
using Zaldenia.Core.Attributes;
using Zaldenia.Core.GraphQl.Attributes;
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(TolerantEnumConverter))]
public enum AdvertisementCondition
{
   [Display("ConditionType_2")] Used,
   [Display("ConditionType_0")] New,
   [Display("ConditionType_1")] AlmostNew
}
