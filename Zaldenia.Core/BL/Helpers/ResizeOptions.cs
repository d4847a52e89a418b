/*
 * Image resize settings: Quality defaults to 1, and every other limit is optional.
 */
namespace Zaldenia.Core.BL.Helpers
{
    public class ResizeOptions
    {
        public float Quality { get; set; } = 1f;
        public float? Contrast { get; set; }

        public bool Grayscale { get; set; }
        public int? MaxHeight { get; set; }
        public int? MaxWidth { get; set; }

        public int? MaxSize { get; set; }

        /// <summary>
        /// True only when Contrast or MaxSize is set; Quality, Grayscale, MaxHeight and MaxWidth
        /// alone leave it false.
        /// </summary>
        public bool HasOptions => this.Contrast != default || this.MaxSize != default;
    }
}
