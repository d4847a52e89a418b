/*
 * One translated text: the value of a key in one language.
 */
namespace Zaldenia.Core.BL.Contracts
{
    public interface ITranslation
    {
        string Key { get; }
        string LanguageCode { get; }
        string Value { get; }
    }
}
