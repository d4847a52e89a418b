/*
 * Profile checks as single bits of a short, so they combine: Account | EmergencyPhone is 5.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common
{
    [JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
    public enum ProfileCheckType : short
    {
        None = 0,
        Account = 1,
        PersonalData = 1 << 1,
        EmergencyPhone = 1 << 2,
        RidePreferences = 1 << 3
    }
}
