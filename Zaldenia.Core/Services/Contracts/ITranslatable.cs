namespace Zaldenia.Core.Services.Contracts
{
    /// <summary>An object whose [Translate] properties SetTranslations fills.</summary>
    public interface ITranslatable
    {
    }
}
