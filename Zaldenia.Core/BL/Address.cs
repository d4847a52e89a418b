/*
 * A postal address on a location; the constructor takes only latitude and longitude and zeroes the
 * base's other values.
 */
namespace Zaldenia.Core.BL
{
    public class Address : Location
    {
        public Address(double lat, double lon) : base(lat, lon, 0, 0, 0)
        {
        }
        public string City { get; set; }

        public string Zip { get; set; }

        public string Street { get; set; }

        public string Country { get; set; }
    }
}
