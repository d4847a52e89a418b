using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Talralin.Core.DAL;

/// <summary>One text of the app in one language, as Translates.Json holds it.</summary>
public class Translation : IEntity, ITranslation
{
    /// <summary>
    /// A text is found by Key together with LanguageCode.
    /// </summary>
    public string Key { get; set; }
    public string LanguageCode { get; set; }
    public string Value { get; set; }
}
