/*
 * Holds translations of one entity type in a dictionary keyed by Key followed by LanguageCode. The
 * dictionary is filled from the base controller's database, from an embedded JSON resource or from
 * a supplied list. Translate looks a key up through several language fallbacks and returns the key
 * itself when nothing matches, recording unknown keys in debug mode. Init marks the controller
 * initialized and, when a database is present, rebuilds the dictionary from it. The database
 * loaders therefore save first and then call Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Zaldenia.Core.BL;
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.Common;
using Zaldenia.Core.SAL.BL;
using Newtonsoft.Json;

namespace Zaldenia.Core.Controllers
{

    public static class TranslationControllerWrapper
    {
        /// <summary>
        /// Holds the most recently constructed controller, whatever its type argument.
        /// </summary>
        public static ITranslationController Instance;
        public static bool HasController => Instance != null;
    }

    public class TranslationController<T> : BaseController, ITranslationController where T : class, IEntity, ITranslation, new() 
    {
        /// <summary>
        /// Creating this per closed type runs the constructor, which also sets
        /// TranslationControllerWrapper.Instance.
        /// </summary>
        public static readonly TranslationController<T> Instance = new TranslationController<T>();

        /// <summary>
        /// Example: Key "Common_NoInternet" with LanguageCode "en" is stored under
        /// "Common_NoInterneten"; an entry with a null LanguageCode is stored under its bare key.
        /// </summary>
        Dictionary<String, T> Translations { get; set; }

        public event EventHandler<string> OnUnknownTranslateFound;
        public event EventHandler OnInitialized;

        public Boolean ExportMissingTranslations { get; set; }
        /// <summary>
        /// Created lazily in Translate, and only in debug mode.
        /// </summary>
        private List<T> MissingTranslations { get; set; }

        private TranslationController()
        {
            TranslationControllerWrapper.Instance = this;
        }

        public Boolean IsInitialized { get; private set; }

        public async Task LoadLocalTranslations(String ResourceName)
        {
            try
            {
                // A null dictionary means nothing has been loaded yet; Init fills it from the
                // database or with an empty one.
                if (this.Translations == null)
                {
                    this.Init();
                }

                // The resource is read only when nothing has been loaded, so translations already
                // in the database win over the embedded JSON.
                if (!this.Translations.Any() && !String.IsNullOrWhiteSpace(ResourceName))
                {
                    var coreAssembly = typeof(T).GetTypeInfo().Assembly;
                    var translations = JsonConvert.DeserializeObject<TranslateResponse<T>>(ModulesUtils.GetEmbeddedResource(ResourceName,coreAssembly.FullName));
                    // DistinctBy keeps the first entry for each composite key, so duplicates in
                    // the JSON do not make ToDictionary throw.
                    this.Translations = translations.List.DistinctBy(i => i.Key + i.LanguageCode).ToDictionary(i => i.Key + i.LanguageCode,i => i);

                    if (this.Database != null)
                    {
                        this.Database.SaveItems(translations.List);
                        // Rebuilds the dictionary from the saved rows and raises OnInitialized.
                        this.Init();
                    }
                    else
                    {
                        Debug.WriteLine("[TranslationController] No Database");
                    }

                }
            }
            catch (Exception e)
            {
                // Whatever failed, the dictionary is left non-null, so Translate can still run.
                if (this.Translations == null) this.Translations = new Dictionary<string, T>();
                Debug.WriteLine("[TranslationController] Could not load local Json\n" + e);
            }

            await Task.CompletedTask;
        }

        private String GetCurrentLanguageCode()
        {
            // A configured default language wins only when UseDefaultLanguageId is set and the id
            // is not blank. Otherwise the ILanguageCodeProvider module decides, and with neither
            // the result is null.
            if (ZaldeniaCore.HasConfiguration && ZaldeniaCore.Configuration.UseDefaultLanguageId && !String.IsNullOrWhiteSpace(ZaldeniaCore.Configuration.DefaultLanguageId)) return ZaldeniaCore.Configuration.DefaultLanguageId;
            var languageProvider = Modules.GetModule<ILanguageCodeProvider>();
            if (languageProvider != null) return languageProvider.GetCurrentLanguageCode();
            return null;
        }

        public string Translate(string key, string languageCode = null)
        {
            if (languageCode == null)
            {
                // An explicit languageCode wins; otherwise the current account's language is used,
                // then the configuration's retriever.
                languageCode = BaseAccountControllerHolder.Instance?.CurrentAccount?.LanguageCode ?? ZaldeniaCore.Configuration?.LanguageIdRetriever?.Invoke();
            }

            if (this.IsInitialized)
            {
                String translated = null;
                T translation;
                // Lookup order: key plus the requested language, then the bare key (an entry with
                // a null or empty LanguageCode), then key plus the default or device language.
                // Example: for "Title", with no "Titlefr" but a "Titleen" and a current locale of
                // "en", the third step returns its value.
                if (languageCode != null && this.Translations.TryGetValue(key + languageCode, out translation))
                {
                    translated = translation?.Value;
                }
                
                if (translated == null)
                {
                    // A null key is looked up as "", since TryGetValue throws on a null key.
                    if (this.Translations.TryGetValue(key ?? "", out translation))
                    {
                        translated = translation?.Value;
                    }

                    if(translated == null)
                    {
                        var currentLocale = this.GetCurrentLanguageCode();
                        if(currentLocale != null && this.Translations.TryGetValue(key + currentLocale,out translation))
                        {
                            translated = translation?.Value;
                        }
                    }
                }

                if (translated != null)
                {
                    return translated;
                }
            }

            if (Modules.IsDebug)
            {
                if (this.MissingTranslations == null)
                {
                    this.MissingTranslations = new List<T>();
                }

                // Each missing key is exported at most once; the new T gets only its Key, set
                // through reflection.
                if (ExportMissingTranslations && this.MissingTranslations.All(q => q.Key != key))
                {
                    var keyProp = typeof(T).GetTypeInfo().GetAllProperties().FirstOrDefault(i => i.Name == "Key");
                    var missTranslation = new T();
                    keyProp.SetValue(missTranslation, key);
                    this.MissingTranslations.Add(missTranslation);
                }
                this.OnUnknownTranslateFound?.Invoke(this, key);
                Debug.WriteLine("[ITranslationController] -> Unknown translate: " + key);
            }


            // Falls back to the key itself, also when the controller has not been initialized.
            return key;
        }

        ITranslation[] ITranslationController.GetTranslations()
        {
            return this.GetTranslations().OfType<ITranslation>().ToArray();
        }

        void Init()
        {
            this.IsInitialized = true;

            // Without a database the controller still counts as initialized, but it keeps its
            // current dictionary and raises no OnInitialized.
            if (!this.HasDatabase)
            {
                ZaldeniaCore.Log("[TranslationController] -> Database is disabled");
                if (this.Translations == null) this.Translations = new Dictionary<string, T> ();
                return;
            }

            // Replaces the in-memory dictionary with the database contents, dropping entries that
            // were loaded but never saved.
            this.Translations = this.Database?.GetItems<T>()?.DistinctBy(i => i.Key + i.LanguageCode)?.ToDictionary(i => i.Key + i.LanguageCode, i => i) ?? new Dictionary<string, T>();

            ZaldeniaCore.Log($"[{nameof(TranslationController<T>)}] -> Loaded {Translations.Count} translations.");

            this.OnInitialized?.Invoke(this, EventArgs.Empty);
        }

        public void Reset()
        {
            this.Init();
        }

        public async Task LoadLocalTranslationsOnly(String resourceName)
        {
            var coreAssembly = typeof(T).GetTypeInfo().Assembly;
            // This overload expects a ListResponse wrapper, unlike the TranslateResponse read by
            // LoadLocalTranslations, and errors in reading or parsing are not caught here.
            var translations = JsonConvert.DeserializeObject<ListResponse<T>>(ModulesUtils.GetEmbeddedResource(resourceName, coreAssembly.FullName));
            await this.LoadLocalTranslationsOnly(translations.List);
        }

        public Task LoadLocalTranslationsOnly(IEnumerable<T> translates)
        {
            try
            {
                // Memory only: nothing is written to the database, and the previous dictionary is
                // replaced.
                this.Translations = translates.DistinctBy(i => i.Key + i.LanguageCode).ToDictionary(i => i.Key + i.LanguageCode, i => i);
                this.IsInitialized = true;
                this.OnInitialized?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                // Failures go to Modules.AppCenter's TrackError.
                Modules.AppCenter?.TrackError(e, null);
            }
            return Task.CompletedTask;
        }

        public Task LoadLocalTranslations(IEnumerable<T> translates, bool clearOldItems = false)
        {
            try
            {
                // Clearing empties both the table and the dictionary, so the check below then
                // always loads the given items.
                if(clearOldItems)
                {
                    this.Database?.ClearTable<T>();
                    this.Translations = new Dictionary<String, T>();
                }

                if (this.Translations == null)
                {
                    this.Init();
                }

                // Without clearOldItems, the given items are ignored once any translation is
                // loaded.
                if (!this.Translations.Any())
                {
                    this.Translations = translates.DistinctBy(i => i.Key + i.LanguageCode).ToDictionary(i => i.Key + i.LanguageCode, i => i);
                    // With a database, Init then rebuilds the dictionary from the stored rows;
                    // without one, Init keeps the dictionary built here.
                    this.Database?.SaveItems(translates);
                    this.Init();
                }
            }
            catch (Exception e)
            {
                if (this.Translations == null) this.Translations = new Dictionary<String, T> ();
                Debug.WriteLine("[TranslationController] Could not load translates\n" + e);
            }

            return Task.CompletedTask;
        }

        public T[] GetTranslations()
        {
            // Loads from the database on first use.
            if (this.Translations == null)
            {
                this.Init();
            }

            return this.Translations.Values.ToArray();
        }

        public Task LoadLocalTranslationsOnly(ITranslation[] translates)
        {
            // Cast<T> is enumerated inside the try of the overload it calls, so an element that is
            // not a T is caught there and reported instead of thrown.
            return this.LoadLocalTranslationsOnly(translates.Cast<T>());
        }
    }
}
