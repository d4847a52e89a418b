namespace Zaldenia.Core.UI
{
    /// <summary>An image the platforms find by name among their resources.</summary>
    public class ZaldeniaImage
    {
        /// <summary>
        /// The name is stored as given; nothing here checks that a resource exists.
        /// </summary>
        public ZaldeniaImage(string name) => Name = name;

        public string Name { get; set; }
    }
}
