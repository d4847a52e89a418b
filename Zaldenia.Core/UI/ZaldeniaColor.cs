namespace Zaldenia.Core.UI
{
    /// <summary>A colour the platforms draw with, as #RRGGBB or #AARRGGBB.</summary>
    public class ZaldeniaColor
    {
        /// <summary>
        /// The hex text is stored as given; nothing here checks its format.
        /// </summary>
        public ZaldeniaColor(string hex) => Hex = hex;

        public string Hex { get; set; }
    }
}
