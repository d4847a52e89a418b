using Zaldenia.Core.BL;

namespace Zaldenia.Core.Base.BL
{
    /// <summary>
    /// Adress with coordinates
    /// </summary>
    public class Address : Location
    {
        /// <summary>
        /// City of the address
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// Zipcode of the address
        /// </summary>
        public string Zip { get; set; }
        /// <summary>
        /// Street of the address
        /// </summary>
        public string Street { get; set; }
        /// <summary>
        /// Country of the address
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Creates an instance of the address
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="lon"></param>
        public Address(double lat, double lon) : base(lat, lon, 0, 0, 0)
        {
        }
    }
}
