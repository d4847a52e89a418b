/*
 * Loads translations from a named resource or an array of entries, lists them, translates keys for
 * an optional language code and can be reset. Events signal initialization and keys that have no
 * translation. The LocalTranslationsOnly loaders also turn off server downloads.
 */
using Zaldenia.Core.BL.Contracts;
using System;
using System.Threading.Tasks;

namespace Zaldenia.Core.Controllers
{
    public interface ITranslationController
    {
        event EventHandler<string> OnUnknownTranslateFound;

        event EventHandler OnInitialized;

        bool IsInitialized { get; }

        Task LoadLocalTranslations(string ResourceName);

        /// <summary>
        /// Load translation file resource, and disable automatically downloading from server.
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        Task LoadLocalTranslationsOnly(string resourceName);
        /// <summary>
        /// Same as the resource overload, but takes ready-made translation entries.
        /// </summary>
        Task LoadLocalTranslationsOnly(ITranslation[] translates);

        ITranslation[] GetTranslations();

        string Translate(string Key, string LanguageCode = null);


        void Reset();
    }
}
