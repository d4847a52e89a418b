/*
 * Code formats: Unknown 0, Qr 1 or Barcode 2.
 */
using Newtonsoft.Json;

namespace Zaldenia.Talralin.Server.Common;

[JsonConverter(typeof(Zaldenia.Core.GraphQl.Attributes.TolerantEnumConverter))]
public enum SubscriptionCodeKind 
{
    Unknown = 0,
    Qr = 1,
    Barcode = 2
}
