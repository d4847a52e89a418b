/*
 * Loads translations and looks keys up by language; OnUnknownTranslateFound reports an unknown
 * key, and OnInitialized with IsInitialized tell when lookups are ready.
 */
using System;
using System.Threading.Tasks;
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Core.Services
{
    public interface ITranslationService
    {
        bool IsInitialized { get; }
        event EventHandler<string> OnUnknownTranslateFound;
        event EventHandler OnInitialized;
        ITranslation[] GetTranslations();
        Task LoadLocalTranslations(string resourceName);
        Task LoadLocalTranslationsOnly(string resourceName);
        string Translate(string key, string languageCode);
    }
}
