/*
 * Kinds of translated text: title, error title, body, text and placeholder.
 */
namespace Zaldenia.Core
{
    public enum TranslateType
    {
        Title,
        Error_Title,
        Error_Body,
        Error_Text,
        Placeholder
    }
}
