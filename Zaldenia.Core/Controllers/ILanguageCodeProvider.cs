namespace Zaldenia.Core.Controllers
{
    /// <summary>
    /// Provides a language code(ISO-639) based of implemetation.
    /// </summary>
    public interface ILanguageCodeProvider : IModule
    {
        /// <summary>
        /// Retreive the current!! language code
        /// </summary>
        /// <returns></returns>
        string GetCurrentLanguageCode();
    }
}
