/*
 * Holds address parts; AddressString joins, trims and collapses repeated spaces, so empty Street
 * and Country with Zip "1000" and City "Ulm" give "1000 Ulm".
 */
using System.Text.RegularExpressions;

namespace Zaldenia.Core.Services.Locations
{
    public class GeoLocationData
    {
        public string Street { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string AddressString => Regex.Replace($"{Street} {Zip} {City} {Country}".Trim(), " {2,}", " ");
    }
}
